using CommunityToolkit.Mvvm.ComponentModel;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;

public partial class AttendanceCellViewModel : ObservableObject
{
    [ObservableProperty]
    private string _status;

    public DateOnly Date { get; }
    public bool IsInSelectedMonth { get; }
    public bool IsBeforeJoin { get; }

    /// <summary>A day before joining shows no mark in the weekly grid.</summary>
    public bool IsHidden => IsBeforeJoin;

    /// <summary>A day outside the viewed month is drawn faint in the weekly grid.</summary>
    public bool IsDimmed => !IsInSelectedMonth;

    public AttendanceCellViewModel(
        DateOnly date, 
        string status, 
        bool isInSelectedMonth = true, 
        bool isBeforeJoin = false)
    {
        Date = date;
        // Assigns the backing field so construction raises no PropertyChanged. Later changes go
        // through the generated Status property.
        _status = status;
        IsInSelectedMonth = isInSelectedMonth;
        IsBeforeJoin = isBeforeJoin;
    }
}
