/*
 * Maps to table raw_material. Unit is reached through UnitId by convention, while CategoryId has
 * no navigation. GetConsumptionQuery reads RmCode and Name and falls back to empty strings when no
 * row matches.
 */
namespace Database.AppDbContextModels;

public partial class RawMaterial
{
    public int Id { get; set; }
    public string RmCode { get; set; } = null!;
    public string Name { get; set; } = null!;
    public int? CategoryId { get; set; }
    public int? UnitId { get; set; }
    public decimal MinStockLevel { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }

    public virtual ProductUnit? Unit { get; set; }
}
