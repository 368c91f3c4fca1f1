/*
 * Paging input for expense types; PageSetting starts as a new instance, and IncludeDeleted lets
 * soft-deleted types into the page.
 */
using Shared;

namespace Domain.Features.ExpenseFeatures.ExpenseTypeFeatures
{
    public class ExpenseTypeListRequestModel
    {
        public PageSettingModel PageSetting { get; set; } = new();

        public string? SearchKeyword { get; set; }

        public bool IncludeDeleted { get; set; }
    }
}
