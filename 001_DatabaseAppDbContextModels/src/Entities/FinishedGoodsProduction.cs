/*
 * Maps to table finished_goods_production. GetQuery left-joins ProductId to PurifiedWaterProduct
 * and InspectorStaffId to Staff. It drops rows with DelFg set unless deleted rows are requested.
 */
namespace Database.AppDbContextModels;

public partial class FinishedGoodsProduction
{
    public int Id { get; set; }
    public string ProductionNo { get; set; } = null!;
    public int ProductId { get; set; }
    public DateOnly ProductionDate { get; set; }
    public decimal ProducedQty { get; set; }
    public decimal DamagedQty { get; set; }
    public decimal NetGoodQty { get; set; }
    public int? InspectorStaffId { get; set; }
    public string? WasteRemark { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
