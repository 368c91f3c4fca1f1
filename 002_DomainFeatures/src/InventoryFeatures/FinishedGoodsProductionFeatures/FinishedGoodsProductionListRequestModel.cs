/*
 * Carries the search keyword, page and sort settings, and a deleted-records flag for the paged
 * production list.
 */
using Shared;

namespace Domain.Features.InventoryFeatures.FinishedGoodsProductionFeatures
{
    public class FinishedGoodsProductionListRequestModel
    {
        public string? SearchKeyword { get; set; }
        public PageSettingModel PageSetting { get; set; } = new PageSettingModel();
        public bool IncludeDeleted { get; set; }
    }
}
