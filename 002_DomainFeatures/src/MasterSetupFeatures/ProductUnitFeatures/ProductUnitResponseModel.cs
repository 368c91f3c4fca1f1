/*
 * Holds a product unit as it is returned to callers, with audit fields and the soft-delete flag,
 * and derives a readable label for the unit type from the stored enum string.
 */
using Database.AppDbContextModels;
using Mapster;
using Shared.Enums;
using Shared.Extensions;

namespace Domain.Features.MasterSetupFeatures.ProductUnitFeatures;

public class ProductUnitResponseModel
{
    public int Id { get; set; }

    public string UnitCode { get; set; } = string.Empty;

    public string UnitName { get; set; } = string.Empty;

    public string Symbol { get; set; } = string.Empty;

    /// <summary>
    /// Raw enum string value of EnumUnitType
    /// </summary>
    public string Type { get; set; } = EnumUnitType.PRODUCT.ToString();

    /// <summary>
    /// Display name resolved from the enum's description.
    /// </summary>
    public string TypeDisplayName
    {
        get
        {
            // The parse is case-sensitive and also accepts numeric strings, even ones that match
            // no named member. Any other text that names no member fails to parse, and the raw
            // Type string is returned unchanged.
            if (Enum.TryParse<EnumUnitType>(Type, out var enumType))
                return enumType.GetDescription();
            return Type; // Fallback to original string
        }
    }

    public int? CategoryId { get; set; }

    public string? CategoryName { get; set; }

    public string? Description { get; set; }

    public string? Remark { get; set; }

    /// <summary>
    /// True marks a soft-deleted unit that stays in the table.
    /// </summary>
    public bool DelFg { get; set; }

    public DateTime CreatedDate { get; set; }

    public int CreatedBy { get; set; }

    public DateTime? ModifiedDate { get; set; }

    public int? ModifiedBy { get; set; }
}
