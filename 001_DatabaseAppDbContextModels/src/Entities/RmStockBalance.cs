/*
 * Maps to table rm_stock_balance. Unlike the other quantities here, CurrentBalance is nullable,
 * and the model derives no column from the others.
 */
namespace Database.AppDbContextModels;

public partial class RmStockBalance
{
    public int Id { get; set; }
    public int RawMaterialId { get; set; }
    public decimal? CurrentBalance { get; set; }
    public decimal TotalReceived { get; set; }
    public decimal TotalWithdrawn { get; set; }
    public decimal TotalDamaged { get; set; }
    public decimal TotalReplaced { get; set; }
    public decimal PendingReplacementQty { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
