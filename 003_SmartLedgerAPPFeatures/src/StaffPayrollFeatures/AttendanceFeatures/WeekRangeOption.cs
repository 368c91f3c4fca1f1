namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;

/// <summary>
/// One row in the week filter dropdown.
/// </summary>
public class WeekRangeOption
{
    /// <summary>
    /// The label omits the year, so weeks from different years read alike.
    /// </summary>
    public DateOnly WeekStart { get; init; }
    public DateOnly WeekEnd { get; init; }

    /// <summary>Friendly label shown in the UI, e.g. "01 Jan – 07 Jan".</summary>
    public string Label => $"{WeekStart:dd MMM} – {WeekEnd:dd MMM}";
}
