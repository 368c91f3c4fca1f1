/*
 * Maps to table staff_salary_advance. AdvanceAmount, MonthlyRepaymentAmount and RemainingAmount
 * are stored separately with scale 2. StaffAdvanceRepayment refers back by AdvanceId as a plain
 * integer.
 */
namespace Database.AppDbContextModels;

public partial class StaffSalaryAdvance
{
    public int Id { get; set; }
    public int StaffId { get; set; }
    public decimal AdvanceAmount { get; set; }
    public DateOnly AdvanceDate { get; set; }
    public decimal MonthlyRepaymentAmount { get; set; }
    public decimal RemainingAmount { get; set; }
    public bool IsSettled { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
