/*
 * Maps to table production_rm_consumption. GetQuery marks a production as linked while any row
 * with its FinishedGoodsProductionId has DelFg unset.
 */
namespace Database.AppDbContextModels;

public partial class ProductionRmConsumption
{
    public int Id { get; set; }
    public int FinishedGoodsProductionId { get; set; }
    /// <summary>
    /// This is nullable, and for a null value GetConsumptionQuery returns a null IssueNo.
    /// </summary>
    public int? RmWithdrawalId { get; set; }
    public int RawMaterialId { get; set; }
    public decimal UsedQty { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
