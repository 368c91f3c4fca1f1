/*
 * Maps to table rm_purchase_item. RawMaterial comes by convention through RawMaterialId, and
 * OnModelCreating configures Receipts on RmPurchaseReceipt.PurchaseItemId.
 */
namespace Database.AppDbContextModels;

public partial class RmPurchaseItem
{
    public int Id { get; set; }
    public int RmPurchaseId { get; set; }
    public int RawMaterialId { get; set; }
    public decimal RequestedQty { get; set; }
    public decimal OrderedQty { get; set; }
    public decimal UnitPrice { get; set; }
    public decimal Discount { get; set; }
    public decimal DepositPaid { get; set; }
    public decimal BalanceDue { get; set; }
    public DateOnly? ExpectedArrivalDate { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }

    public virtual RawMaterial? RawMaterial { get; set; }

    /// <summary>
    /// No database constraint backs this link because CreateSchemaAsync drops it, so code must not
    /// assume that every receipt's PurchaseItemId matches an existing item.
    /// </summary>
    public virtual ICollection<RmPurchaseReceipt> Receipts { get; set; } = new List<RmPurchaseReceipt>();
}
