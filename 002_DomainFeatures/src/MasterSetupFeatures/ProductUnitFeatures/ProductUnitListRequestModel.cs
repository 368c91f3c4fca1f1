using Shared;

namespace Domain.Features.MasterSetupFeatures.ProductUnitFeatures;

/// <summary>
/// Request model for paginated list queries.
/// </summary>
public class ProductUnitListRequestModel
{
    /// <summary>
    /// Search keyword.
    /// </summary>
    public string? SearchKeyword { get; set; }

    /// <summary>
    /// When true, soft-deleted records are included in results.
    /// </summary>
    public bool IncludeDeleted { get; set; } = false;

    /// <summary>
    /// Pagination, sorting, and column-level filter settings.
    /// </summary>
    public PageSettingModel PageSetting { get; set; } = new();
}
