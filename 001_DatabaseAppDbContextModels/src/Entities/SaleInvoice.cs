/*
 * Maps to table sale_invoice. One row holds a single ProductId with its Qty and UnitPrice, and
 * VillageId, AgentId and ProductId are plain integers with no navigation.
 */
namespace Database.AppDbContextModels;

public partial class SaleInvoice
{
    public int Id { get; set; }
    public string InvoiceNo { get; set; } = null!;
    public DateOnly InvoiceDate { get; set; }
    public int VillageId { get; set; }
    public int AgentId { get; set; }
    public int ProductId { get; set; }
    public decimal Qty { get; set; }
    public decimal UnitPrice { get; set; }
    /// <summary>
    /// Amount, Deposit and Balance are stored with scale 2, and the model does not compute them.
    /// </summary>
    public decimal Amount { get; set; }
    public string PaymentMethod { get; set; } = null!;
    public string PaymentStatus { get; set; } = null!;
    public decimal Deposit { get; set; }
    public decimal Balance { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
