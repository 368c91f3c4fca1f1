/*
 * Maps to table staff_payroll. PayrollMonth is a DateOnly, whereas StaffBenefit and StaffDeduction
 * keep TargetMonth as a string. The salary, bonus, benefit, deduction, advance and net amounts are
 * all stored columns with scale 2.
 */
namespace Database.AppDbContextModels;

public partial class StaffPayroll
{
    public int Id { get; set; }
    public int StaffId { get; set; }
    public DateOnly PayrollMonth { get; set; }
    public decimal BaseSalary { get; set; }
    public int TotalAbsentDays { get; set; }
    public decimal AttendanceBonus { get; set; }
    public int? AttendanceBonusSettingId { get; set; }
    public decimal TotalBenefits { get; set; }
    public decimal TotalDeductions { get; set; }
    public decimal AdvanceDeduction { get; set; }
    public decimal NetPayable { get; set; }
    public string PaymentStatus { get; set; } = null!;
    public DateTime? PaidDate { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
