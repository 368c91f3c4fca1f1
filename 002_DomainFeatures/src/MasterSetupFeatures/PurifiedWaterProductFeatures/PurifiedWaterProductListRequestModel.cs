/*
 * Input for the product list query: an optional keyword, an include-deleted flag that defaults to
 * false, and page settings that start as a new instance.
 */
using Shared;

namespace Domain.Features.MasterSetupFeatures.PurifiedWaterProductFeatures
{
    public class PurifiedWaterProductListRequestModel
    {
        #region Public Properties
        public string? SearchKeyword { get; set; }
        public bool IncludeDeleted { get; set; } = false;
        public PageSettingModel PageSetting { get; set; } = new();
        #endregion
    }
}
