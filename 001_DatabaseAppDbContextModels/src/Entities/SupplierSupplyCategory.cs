/*
 * Maps to table supplier_supply_category. It pairs SupplierId with CategoryId as plain integers,
 * with no navigation or configured key.
 */
namespace Database.AppDbContextModels;

public partial class SupplierSupplyCategory
{
    public int Id { get; set; }
    public int SupplierId { get; set; }
    public int CategoryId { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
