/*
 * Carries a township page request: search keyword, whether soft-deleted rows are included, and
 * paging settings.
 */
using Shared;

namespace Domain.Features.MasterSetupFeatures.TownshipListFeatures
{
    public class TownshipListListRequestModel
    {
        public string? SearchKeyword { get; set; }
        public bool IncludeDeleted { get; set; }
        public PageSettingModel PageSetting { get; set; } = new PageSettingModel();
    }
}
