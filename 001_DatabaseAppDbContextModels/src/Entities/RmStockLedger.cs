/*
 * Maps to table rm_stock_ledger. SourceTable and SourceId name a source row only by a string and a
 * number, with no foreign key, and BalanceAfter may be null.
 */
namespace Database.AppDbContextModels;

public partial class RmStockLedger
{
    public int Id { get; set; }
    public int RawMaterialId { get; set; }
    public string MovementType { get; set; } = null!;
    public string SourceTable { get; set; } = null!;
    public int SourceId { get; set; }
    public decimal QtyChange { get; set; }
    public decimal? BalanceAfter { get; set; }
    public DateOnly MovementDate { get; set; }
    public string? Remark { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
}
