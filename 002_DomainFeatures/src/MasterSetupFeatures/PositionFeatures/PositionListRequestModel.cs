/*
 * Input for the paged position list. IncludeDeleted set to true makes GetQuery keep rows whose
 * DelFlg is set.
 */
using Shared;

namespace Domain.Features.MasterSetupFeatures.PositionFeatures;

public class PositionListRequestModel
{
    public PageSettingModel PageSetting { get; set; } = new();

    public string? SearchKeyword { get; set; }

    public bool IncludeDeleted { get; set; }
}
