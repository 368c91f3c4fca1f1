/*
 * Builds one cell of a month-view attendance grid from a date, a status string and a join flag. It
 * sets display flags and a tooltip, while padding cells from Blank set only IsBlank.
 */
using System.Globalization;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;

/// <summary>
/// Represents one calendar cell for a month-view attendance calendar.
/// </summary>
public class AttendanceCalendarDay
{
    public bool IsBlank { get; }
    public bool IsPresent { get; }
    public bool IsAbsent { get; }
    public bool IsUnfilled { get; }
    public bool IsFuture { get; }
    public bool IsBeforeJoin { get; }
    public bool IsToday { get; }

    public string DayText { get; } = string.Empty;
    public string Tooltip { get; } = string.Empty;

    // Empty cell used as grid padding at the start/end of a month row
    private AttendanceCalendarDay() => IsBlank = true;

    public AttendanceCalendarDay(DateOnly date, string? status, bool isBeforeJoin, DateOnly today)
    {
        DayText = date.Day.ToString(CultureInfo.InvariantCulture);
        IsToday = date == today;
        IsBeforeJoin = isBeforeJoin;
        // Before-join days never count as future, present, absent or unfilled.
        IsFuture = !isBeforeJoin && date > today;
        IsPresent = !isBeforeJoin && status == "PRESENT";
        IsAbsent = !isBeforeJoin && status == "ABSENT";
        // A today date with null status is unfilled, not future. Status strings other than PRESENT
        // or ABSENT set no status flag and fall through to the last label.
        IsUnfilled = !isBeforeJoin && !IsFuture && status is null;

        var statusLabel = IsBeforeJoin ? "ဝင်ရောက်မီ"
            : IsPresent ? "တက်ရောက်"
            : IsAbsent ? "ပျက်ကွက်"
            : IsFuture ? "မရောက်သေး"
            : "မဖြည့်ရသေး";

        // Invariant culture keeps day and month names in English whatever the UI culture is.
        Tooltip = $"{date.ToString("dddd, dd MMM yyyy", CultureInfo.InvariantCulture)} · {statusLabel}";
    }

    public static AttendanceCalendarDay Blank() => new AttendanceCalendarDay();
}
