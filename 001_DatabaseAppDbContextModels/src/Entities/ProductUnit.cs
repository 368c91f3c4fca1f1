/*
 * Maps to table product_unit. PurifiedWaterProduct.Unit (configured on UnitId) and
 * RawMaterial.Unit (found by convention) both point here, and this side has no collection back.
 */
namespace Database.AppDbContextModels;

public partial class ProductUnit
{
    public int Id { get; set; }
    public string UnitCode { get; set; } = null!;
    public string UnitName { get; set; } = null!;
    public string Symbol { get; set; } = null!;
    public string Type { get; set; } = null!;
    public int? CategoryId { get; set; }
    public string? Description { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
