/*
 * Data carrier for one pricing term: a product and unit with four price tiers and the date the
 * prices take effect, plus the usual delete flag and audit fields.
 */
namespace Domain.Features.MasterSetupFeatures.PricingTermFeatures;

/// <summary>
/// Response model for PricingTerm operations, with the product and unit names joined in
/// </summary>
public class PricingTermResponseModel
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public string ProductCode { get; set; } = string.Empty;
    public string ProductName { get; set; } = string.Empty;
    public int UnitId { get; set; }
    public string UnitName { get; set; } = string.Empty;
    public decimal OriginalPrice { get; set; }
    public decimal RetailPrice { get; set; }
    public decimal WholesalePrice { get; set; }
    public decimal DistributionPrice { get; set; }
    /// <summary>
    /// DateOnly holds a calendar date with no time part.
    /// </summary>
    public DateOnly EffectiveDate { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int CreatedBy { get; set; }
    /// <summary>
    /// The modification fields are nullable, while CreatedBy is not, so a row never modified
    /// carries null in both.
    /// </summary>
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
