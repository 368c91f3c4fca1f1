/*
 * Maps to table pricing_term. ProductId and UnitId are plain integer columns with no navigation,
 * and each of the four prices is stored as decimal(18,2).
 */
namespace Database.AppDbContextModels;

public partial class PricingTerm
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public int UnitId { get; set; }
    public decimal OriginalPrice { get; set; }
    public decimal RetailPrice { get; set; }
    public decimal WholesalePrice { get; set; }
    public decimal DistributionPrice { get; set; }
    public DateOnly EffectiveDate { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
