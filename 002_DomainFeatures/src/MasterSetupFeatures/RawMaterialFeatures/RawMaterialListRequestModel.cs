/*
 * Input for the raw-material list query: an optional keyword, an include-deleted flag that
 * defaults to false, and page settings that start as a new instance.
 */
using Shared;

namespace Domain.Features.MasterSetupFeatures.RawMaterialFeatures
{
    public class RawMaterialListRequestModel
    {
        #region Public Properties
        public string? SearchKeyword { get; set; }
        public bool IncludeDeleted { get; set; } = false;
        public PageSettingModel PageSetting { get; set; } = new();
        #endregion


    }
}
