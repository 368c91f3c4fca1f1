/*
 * Carries supplier listing inputs: a paged search model with keyword, deleted-row flag and page
 * settings, and a lighter lookup filter.
 */
using Shared;

namespace Domain.Features.MasterSetupFeatures.SupplierFeatures
{
    public class SupplierListRequestModel
    {
        public string? SearchKeyword { get; set; }

        public bool IncludeDeleted { get; set; }

        public PageSettingModel PageSetting { get; set; } = new PageSettingModel();
    }

    // Simplified request for dropdown/lookup
    public class SupplierGetAllRequestModel
    {
        public bool ActiveOnly { get; set; } = false;
        public int? IncludeSupplierId { get; set; }
    }
}
