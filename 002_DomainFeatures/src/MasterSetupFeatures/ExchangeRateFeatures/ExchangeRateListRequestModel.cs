/*
 * Carries paging settings and a flag for including deleted exchange rates in paged listings.
 */
using Shared;

namespace Domain.Features.MasterSetupFeatures.ExchangeRateFeatures;

public class ExchangeRateListRequestModel
{
    public PageSettingModel PageSetting { get; set; } = new();

    public bool IncludeDeleted { get; set; }
}
