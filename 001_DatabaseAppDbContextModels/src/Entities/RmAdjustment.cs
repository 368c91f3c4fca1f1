/*
 * Maps to table rm_adjustment. PurchaseReceiptId is a plain integer with no navigation or
 * configured key, and the five quantity columns are stored independently with scale 2.
 */
namespace Database.AppDbContextModels;

public partial class RmAdjustment
{
    public int Id { get; set; }
    public string AdjustmentNo { get; set; } = null!;
    public DateOnly AdjustmentDate { get; set; }
    public int PurchaseReceiptId { get; set; }
    public decimal ReceivedQty { get; set; }
    public decimal DamagedQty { get; set; }
    public decimal ActualGoodQty { get; set; }
    public decimal QtyToExchange { get; set; }
    public decimal QtyReplaced { get; set; }
    public DateOnly? ExpectedReplacementDate { get; set; }
    public string? Reason { get; set; }
    public string? Remark { get; set; }
    /// <summary>
    /// Status is a required free string, and the model puts no check on its value.
    /// </summary>
    public string Status { get; set; } = null!;
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
