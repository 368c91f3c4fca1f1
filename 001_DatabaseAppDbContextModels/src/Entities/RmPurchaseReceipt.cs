/*
 * Maps to table rm_purchase_receipt. ReceivedBy is configured as an optional key to Staff, and
 * PurchaseItemId is the key behind RmPurchaseItem.Receipts, with no navigation back to the item.
 */
namespace Database.AppDbContextModels;

public partial class RmPurchaseReceipt
{
    public int Id { get; set; }
    public int PurchaseItemId { get; set; }
    public decimal ReceivedQty { get; set; }
    public decimal RemainingQty { get; set; }
    public DateOnly ReceiptDate { get; set; }
    public DateOnly? RevisedExpectedDate { get; set; }
    public int? ReceivedBy { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }

    public virtual Staff? ReceivedByNavigation { get; set; }
}
