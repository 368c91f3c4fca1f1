/*
 * Carries the fields a caller sends to create or update a product unit, with data-annotation rules
 * that require a code, a name and a symbol and cap their lengths.
 */
using Shared.Enums;
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.MasterSetupFeatures.ProductUnitFeatures;

public class ProductUnitRequestModel
{
    public int Id { get; set; }

    /// <summary>
    /// By default Required rejects null, empty and whitespace-only strings, so the string.Empty
    /// initializer alone does not pass validation. StringLength caps the code at 50 characters.
    /// </summary>
    [Required(ErrorMessage = "ယူနစ် ကုတ် ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
    [StringLength(50, ErrorMessage = "ယူနစ် ကုတ် သည် စာလုံးရေ ၅၀ ထက် မကျော်လွန်ရပါ။")]
    public string? UnitCode { get; set; } = string.Empty;

    /// <summary>
    /// The name follows the same required rule with a larger cap of 150 characters.
    /// </summary>
    [Required(ErrorMessage = "အမည် ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
    [StringLength(150, ErrorMessage = "အမည် သည် စာလုံးရေ ၁၅၀ ထက် မကျော်လွန်ရပါ။")]
    public string? UnitName { get; set; } = string.Empty;

    [Required(ErrorMessage = "သင်္ကေတ ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
    [StringLength(50, ErrorMessage = "သင်္ကေတ သည် စာလုံးရေ ၅၀ ထက် မကျော်လွန်ရပါ။")]
    public string? Symbol { get; set; } = string.Empty;

    /// <summary>
    /// Unit type classification (EnumUnitType).
    /// </summary>
    public string Type { get; set; } = EnumUnitType.PRODUCT.ToString();

    /// <summary>
    /// Nullable, so a unit can be sent with no category.
    /// </summary>
    public int? CategoryId { get; set; }

    public string? Description { get; set; }

    public string? Remark { get; set; }

    /// <summary>
    /// User ID who created the record
    /// </summary>
    public int CreatedBy { get; set; }

    /// <summary>
    /// User ID who last modified the record
    /// </summary>
    public int? ModifiedBy { get; set; }
}
