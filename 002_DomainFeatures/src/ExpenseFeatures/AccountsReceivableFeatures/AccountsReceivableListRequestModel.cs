using Shared;

namespace Domain.Features.ExpenseFeatures.AccountsReceivableFeatures;

/// <summary>
/// Paging and search options for the Accounts Receivable list screen.
/// </summary>
public class AccountsReceivableListRequestModel
{
    /// <summary>
    /// When SortColumn is blank, paging falls back to newest invoice date, then highest Id.
    /// </summary>
    public PageSettingModel PageSetting { get; set; } = new();

    public string? SearchKeyword { get; set; }

    /// <summary>
    /// When true, rows flagged DelFg are included (e.g. history view).
    /// When false or not set, only DelFg = 0 rows are returned.
    /// </summary>
    public bool IncludeDeleted { get; set; }
}
