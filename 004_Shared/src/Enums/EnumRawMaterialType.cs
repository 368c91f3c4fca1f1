/*
 * Raw material kinds, each with a Description display label, where Other covers the remaining
 * kinds.
 */
using System.ComponentModel;

namespace Shared.Enums;

public enum EnumRawMaterialType
{
    [Description("ပလတ်စတစ်")]
    Plastic,
    [Description("စက္ကူနှင့် ကတ်ထူ")]
    Paper,
    [Description("ဓါတုပစ္စည်း")]
    Chemical,
    [Description("ထုပ်ပိုးပစ္စည်း")]
    Packaging,
    [Description("အခြား")]
    Other
}
