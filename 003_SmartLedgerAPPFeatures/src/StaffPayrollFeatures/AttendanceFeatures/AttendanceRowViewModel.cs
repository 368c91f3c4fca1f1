using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Domain.Features.StaffPayrollFeatures.StaffAttendanceFeatures;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;

/// <summary>One staff row of the weekly attendance overview; totals cover the viewed payroll month.</summary>
public class AttendanceRowViewModel
{
    public int StaffId { get; }
    public string StaffCode { get; }
    public string StaffName { get; }

    /// <summary>The supervisor column: who supervised this week's marks ("-" when none).</summary>
    public string Position { get; }

    public List<AttendanceCellViewModel> Days { get; }

    /// <summary>Days present in the payroll month.</summary>
    public string EarnedAmount { get; }

    /// <summary>Days absent in the payroll month.</summary>
    public string DeductionAmount { get; }

    /// <summary>
    /// The attendance bonus is kept only under a rule, with some attendance marked and no more
    /// absences than the rule allows — as the server decides the bonus of a month.
    /// </summary>
    public bool IsBonusLost { get; }

    public bool IsPayrollPaid { get; }
    public string PayrollPaidTooltip { get; }

    public AttendanceRowViewModel(StaffAttendanceGridRowResponseModel row, int year, int month)
    {
        StaffId = row.StaffId;
        StaffCode = row.StaffCode;
        StaffName = row.StaffName;
        Position = row.SupervisorName;
        Days = row.Days
            .Select(d => new AttendanceCellViewModel(
                d.AttendanceDate, d.Status,
                isInSelectedMonth: d.AttendanceDate.Year == year && d.AttendanceDate.Month == month,
                isBeforeJoin: d.IsBeforeJoin))
            .ToList();
        EarnedAmount = row.TotalPresentDays.ToString(CultureInfo.InvariantCulture);
        DeductionAmount = row.TotalAbsentDays.ToString(CultureInfo.InvariantCulture);
        IsBonusLost = !(row.AllowedAbsentDaysForMonth is { } allowed
                        && row.TotalPresentDays + row.TotalAbsentDays > 0
                        && row.TotalAbsentDays <= allowed);
        IsPayrollPaid = row.IsPayrollPaid;
        PayrollPaidTooltip = IsPayrollPaid ? FillAttendanceViewModel.PaidTooltipFor(year, month) : string.Empty;
    }
}
