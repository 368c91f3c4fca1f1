/*
 * Maps to table purified_water_product. OnModelCreating ties CategoryId to Category and UnitId to
 * ProductUnit, and both links are optional because the keys are nullable. GetQuery shows empty
 * code and name when no product matches a production.
 */
namespace Database.AppDbContextModels;

public partial class PurifiedWaterProduct
{
    public int Id { get; set; }
    public string ProductCode { get; set; } = null!;
    public string ProductName { get; set; } = null!;
    public int? CategoryId { get; set; }
    public int? UnitId { get; set; }
    public decimal? SuggestionPrice { get; set; }
    public bool ActiveFg { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }

    public virtual Category? Category { get; set; }

    public virtual ProductUnit? Unit { get; set; }
}
