/*
 * Defines two response shapes: a compact per-staff row for listing, and a fuller breakdown of one
 * staff member's month. The detail model repeats the row's totals and action flags. It adds
 * proration of the base salary, attendance counts, the attendance bonus, the absence deduction,
 * carried amounts and the paid date.
 */
namespace Domain.Features.StaffPayrollFeatures.SalaryPayoutFeatures;

public class SalaryPayoutListRowResponseModel
{
    public int StaffId { get; set; }
    public string StaffCode { get; set; } = string.Empty;
    public string StaffName { get; set; } = string.Empty;
    public string Position { get; set; } = string.Empty;
    public decimal TotalBenefits { get; set; }
    public decimal TotalDeductions { get; set; }
    public decimal AdvanceDeduction { get; set; }
    public decimal AdvanceOwed { get; set; }
    public decimal NetPayable { get; set; }
    public decimal BaseSalary { get; set; }
    public decimal MonthlySalary { get; set; }
    /// <summary>
    /// The payroll month is held as a DateOnly value rather than as a separate year and month pair.
    /// </summary>
    public DateOnly PayrollMonth { get; set; }
    public bool HasJobHistory { get; set; }
    /// <summary>
    /// CanCalculate and CanPayOut are independent flags filled by whatever builds the model, and
    /// nothing in this class links them to PaymentStatus.
    /// </summary>
    public bool CanCalculate { get; set; }
    public bool CanPayOut { get; set; }
    public string PaymentStatus { get; set; } = string.Empty;
}

public class SalaryPayoutDetailResponseModel
{
    public int StaffId { get; set; }
    public string StaffCode { get; set; } = string.Empty;
    public string StaffName { get; set; } = string.Empty;
    public string Position { get; set; } = string.Empty;
    public DateOnly PayrollMonth { get; set; }
    public int CalendarDaysInMonth { get; set; }
    public bool HasJobHistory { get; set; }
    public decimal RawBaseSalary { get; set; }
    public bool IsProrated { get; set; }
    /// <summary>
    /// Nullable, so a reader must handle an absent value instead of assuming zero.
    /// </summary>
    public int? ProratedRemainingDays { get; set; }
    public decimal BaseSalaryUsed { get; set; }
    public int TotalAbsentDays { get; set; }
    public int MarkedAttendanceDays { get; set; }
    public int ExpectedAttendanceDays { get; set; }
    public int RemainingAttendanceDays { get; set; }
    public int AllowedAbsentDays { get; set; }
    public bool AttendanceBonusApplied { get; set; }
    public decimal AttendanceBonus { get; set; }
    public decimal AbsenceDeduction { get; set; }
    /// <summary>
    /// Nullable like ProratedRemainingDays, so an absent setting id is distinct from an id of zero.
    /// </summary>
    public int? AttendanceBonusSettingId { get; set; }
    /// <summary>
    /// Starts as an empty list rather than null when the model is created.
    /// </summary>
    public List<DateOnly> MissingAttendanceDates { get; set; } = new();
    public decimal TotalBenefits { get; set; }
    public decimal TotalDeductions { get; set; }
    public decimal AdvanceOwed { get; set; }
    public decimal AdvanceDeduction { get; set; }
    public decimal CarriedBenefits { get; set; }
    public decimal CarriedDeductions { get; set; }
    public decimal NetPayable { get; set; }
    public string PaymentStatus { get; set; } = string.Empty;
    /// <summary>
    /// A nullable DateTime, unlike the DateOnly PayrollMonth, so it can carry a time of day or be
    /// absent.
    /// </summary>
    public DateTime? PaidDate { get; set; }
    public bool CanCalculate { get; set; }
    public bool CanPayOut { get; set; }
}
