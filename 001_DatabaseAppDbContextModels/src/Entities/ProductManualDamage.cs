/*
 * Maps to table product_manual_damage. DamagedQty keeps two decimals, and the table has ModifiedBy
 * but no ModifiedDate column.
 */
namespace Database.AppDbContextModels;

public partial class ProductManualDamage
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public decimal DamagedQty { get; set; }
    public DateOnly DamageDate { get; set; }
    public string? Reason { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public int? ModifiedBy { get; set; }
}
