/*
 * Unit kinds RAW (0) and PRODUCT (1), labelled as in EnumCategoryType.
 */
using System.ComponentModel;

namespace Shared.Enums;

public enum EnumUnitType
{
    [Description("ကုန်ကြမ်း")]
    RAW,
    [Description("ကုန်ချော")]
    PRODUCT
}
