using System.Collections.Generic;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;

/// <summary>
/// Attendance weeks run Monday to Sunday, as the weekly grid of the server counts them. A month's
/// weeks are every such week with at least one day in that month, so the first and last may reach
/// into the neighbouring months, and stepping seven days from any week lands on another listed one.
/// </summary>
public static class AttendanceWeekHelper
{
    public static WeekRangeOption GetWeekContaining(DateOnly date)
    {
        // DayOfWeek counts from Sunday as 0, so Monday gives 0 days back and Sunday 6.
        var start = date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
        return new WeekRangeOption { WeekStart = start, WeekEnd = start.AddDays(6) };
    }

    public static IEnumerable<WeekRangeOption> GetWeekRangesForMonth(int year, int month)
    {
        var first = new DateOnly(year, month, 1);
        var last = first.AddMonths(1).AddDays(-1);
        for (var week = GetWeekContaining(first); week.WeekStart <= last; week = GetWeekContaining(week.WeekStart.AddDays(7)))
        {
            yield return week;
        }
    }
}

/// <summary>How a fill-attendance cell is drawn; locked states first, then saved or unsaved marks.</summary>
public enum FillAttendanceCellVisualState
{
    Future,
    BeforeJoin,
    SavedPresent,
    SavedAbsent,
    UnsavedPresent,
    UnsavedAbsent
}

/// <summary>One day column header of an attendance week.</summary>
public class DayHeaderViewModel
{
    public DateOnly Date { get; }

    /// <summary>Short English day name, e.g. "Mon".</summary>
    public string DayName { get; }

    /// <summary>Day and month, e.g. "14-03".</summary>
    public string DateLabel { get; }

    /// <summary>True for a day outside the month being viewed.</summary>
    public bool IsDimmed { get; }

    public bool IsToday { get; }

    public DayHeaderViewModel(DateOnly date, int year, int month)
    {
        Date = date;
        DayName = date.ToString("ddd", System.Globalization.CultureInfo.InvariantCulture);
        DateLabel = date.ToString("dd-MM", System.Globalization.CultureInfo.InvariantCulture);
        IsDimmed = date.Year != year || date.Month != month;
        IsToday = date == DateOnly.FromDateTime(DateTime.Today);
    }
}
