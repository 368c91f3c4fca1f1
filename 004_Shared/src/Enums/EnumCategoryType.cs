using System.ComponentModel;

namespace Shared.Enums;

/// <summary>
/// Description holds the display label; RAW is 0, PRODUCT is 1.
/// </summary>
public enum EnumCategoryType
{
    [Description("ကုန်ကြမ်း")]
    RAW,
    [Description("ကုန်ချော")]
    PRODUCT
}
