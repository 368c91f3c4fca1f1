/*
 * Maps to table staff_advance_repayment. AdvanceId and PayrollId are plain integers, with no
 * navigation or configured key.
 */
namespace Database.AppDbContextModels;

public partial class StaffAdvanceRepayment
{
    public int Id { get; set; }
    public int AdvanceId { get; set; }
    public int PayrollId { get; set; }
    public decimal Amount { get; set; }
    public DateOnly RepaymentDate { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
}
