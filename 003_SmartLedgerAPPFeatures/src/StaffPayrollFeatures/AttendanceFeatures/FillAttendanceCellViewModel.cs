using CommunityToolkit.Mvvm.ComponentModel;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;

/// <summary>One day cell in Fill Attendance.
/// Tracks two statuses:
///   Status      — what the user has toggled but NOT saved yet (unsaved change)
///   SavedStatus — the last value committed to DB / loaded on page open</summary>
public partial class FillAttendanceCellViewModel : ObservableObject
{
    public DateOnly Date { get; }
    public bool IsFutureDate { get; }
    public bool IsBeforeJoin { get; }

    public bool IsLocked => IsFutureDate || IsBeforeJoin;

    /// <summary>Tooltip shown on hover for locked cells explaining why.</summary>
    public string LockReason { get; }

    /// <summary>Last committed value — DB value or the last Save action.</summary>
    private string SavedStatus { get; set; }

    /// <summary>True when the current unsaved Status equals what's been committed.</summary>
    public bool IsSaved => SavedStatus == Status;

    /// <summary>True when the user has toggled the cell but hasn't clicked Save yet.</summary>
    public bool HasUnsavedChange => !IsLocked && !IsSaved;

    /// <summary>
    /// Lock states are checked first, and BeforeJoin wins over Future when both hold.
    /// </summary>
    public FillAttendanceCellVisualState VisualState =>
        IsBeforeJoin ? FillAttendanceCellVisualState.BeforeJoin :
        IsFutureDate ? FillAttendanceCellVisualState.Future :
        IsSaved && Status == "PRESENT" ? FillAttendanceCellVisualState.SavedPresent :
        IsSaved ? FillAttendanceCellVisualState.SavedAbsent :
        Status == "PRESENT" ? FillAttendanceCellVisualState.UnsavedPresent :
        FillAttendanceCellVisualState.UnsavedAbsent;

    public FillAttendanceCellViewModel(DateOnly date, string? savedStatus, bool isFutureDate,
                                       DateOnly? joinDate = null)
    {
        Date         = date;
        SavedStatus  = savedStatus;
        IsFutureDate = isFutureDate;
        // The join day itself is not locked; only earlier days are.
        IsBeforeJoin = joinDate.HasValue && date < joinDate.Value;
        LockReason   = IsBeforeJoin ? $"ဝင်ရောက်ရက် {joinDate:dd-MM-yyyy} မတိုင်မီ" : null;
        // Assigned to the field so OnStatusChanged does not run during construction. A null
        // savedStatus starts the cell as PRESENT while SavedStatus stays null, so it counts as
        // unsaved until MarkSaved.
        _status      = savedStatus ?? "PRESENT";
    }

    public void Toggle()
    {
        if (IsLocked) return;
        Status = Status == "PRESENT" ? "ABSENT" : "PRESENT";
    }

    /// <summary>Called after a successful save — commits current Status as the saved baseline.</summary>
    public void MarkSaved()
    {
        SavedStatus = Status;
        // SavedStatus raises no notification itself, so each dependent property must be raised
        // here.
        OnPropertyChanged(nameof(IsSaved));
        OnPropertyChanged(nameof(HasUnsavedChange));
        OnPropertyChanged(nameof(VisualState));
    }

    [ObservableProperty]
    private string _status;

    partial void OnStatusChanged(string value)
    {
        // Raised for every derived property that reads Status.
        OnPropertyChanged(nameof(IsSaved));
        OnPropertyChanged(nameof(HasUnsavedChange));
        OnPropertyChanged(nameof(VisualState));
    }
}
