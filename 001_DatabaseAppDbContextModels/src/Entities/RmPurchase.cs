/*
 * Maps to table rm_purchase. Conventions link Supplier through SupplierId and Items through
 * RmPurchaseItem.RmPurchaseId, while ExchangeRateId and RequestedBy carry no navigation.
 */
namespace Database.AppDbContextModels;

public partial class RmPurchase
{
    public int Id { get; set; }
    public int SupplierId { get; set; }
    public string PurchaseNo { get; set; } = null!;
    public DateOnly PurchaseDate { get; set; }
    public int RequestedBy { get; set; }
    public string? RequestingDepartment { get; set; }
    public string? Reason { get; set; }
    public string PaymentCurrency { get; set; } = null!;
    public int? ExchangeRateId { get; set; }
    /// <summary>
    /// TotalAmount is a stored column, and the model does not compute it from the items.
    /// </summary>
    public decimal TotalAmount { get; set; }
    public string Status { get; set; } = null!;
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }

    public virtual Supplier? Supplier { get; set; }

    /// <summary>
    /// The collection starts as an empty list, so code that adds items to a new purchase needs no
    /// null check.
    /// </summary>
    public virtual ICollection<RmPurchaseItem> Items { get; set; } = new List<RmPurchaseItem>();
}
