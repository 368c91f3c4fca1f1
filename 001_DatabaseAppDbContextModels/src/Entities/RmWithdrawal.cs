/*
 * Maps to table rm_withdrawal. GetConsumptionQuery reads its WithdrawalNo as a consumption's
 * IssueNo. ProductId is optional, and ProductName is a separate stored string.
 */
namespace Database.AppDbContextModels;

public partial class RmWithdrawal
{
    public int Id { get; set; }
    public string WithdrawalNo { get; set; } = null!;
    public int RawMaterialId { get; set; }
    public decimal RequiredQty { get; set; }
    public decimal IssuedQty { get; set; }
    public DateOnly WithdrawalDate { get; set; }
    public int? ProductId { get; set; }
    public string? ProductName { get; set; }
    public int RequestedBy { get; set; }
    public int? ApprovedBy { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
