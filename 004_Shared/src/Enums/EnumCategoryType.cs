using System.ComponentModel;

namespace Shared.Enums;

/// <summary>
/// Description holds the display label; RAW is 0, PRODUCT is 1, Supplier (a supplier's supply category) is 2.
/// RAW and PRODUCT are also the EnumUnitType names, so a unit and its category match by name.
/// </summary>
public enum EnumCategoryType
{
    [Description("ကုန်ကြမ်း")]
    RAW,
    [Description("ကုန်ချော")]
    PRODUCT,
    [Description("ပေးသွင်းသူ")]
    Supplier
}
