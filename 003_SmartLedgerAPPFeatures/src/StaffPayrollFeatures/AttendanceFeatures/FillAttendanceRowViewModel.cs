using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;

/// <summary>Per-row ViewModel for Fill Attendance.
/// JoinCaption: empty unless join falls after week start and on or before week end;
/// then "DD-MM မှ ဝင်ရောက်".</summary>
public partial class FillAttendanceRowViewModel : ObservableObject
{
    public int StaffId { get; }
    public string StaffCode { get; }
    public string StaffName { get; }

    public int SupervisorId { get; set; }

    /// <summary>Shows "DD-MM မှ ဝင်ရောက်" when join falls after week start and on or before week end; otherwise empty.</summary>
    public string JoinCaption { get; }

    public bool IsPayrollPaid { get; init; }

    public ObservableCollection<FillAttendanceCellViewModel> Days { get; } = new();

    /// <summary>Empty by default.</summary>
    public string PaidTooltip { get; init; } = string.Empty;

    public FillAttendanceRowViewModel(int staffId, string staffCode, string staffName,
                                      DateOnly joinDate = default, DateOnly weekStart = default, DateOnly weekEnd = default)
    {
        StaffId     = staffId;
        StaffCode   = staffCode;
        StaffName   = staffName;
        // Strict comparison, so joining on the week start itself shows no caption. With all three
        // dates left at default, the condition is false and the caption is empty.
        JoinCaption = joinDate > weekStart && joinDate <= weekEnd
            ? $"{joinDate:dd-MM} မှ ဝင်ရောက်"
            : string.Empty;
    }

    /// <summary>
    /// A null cell is ignored, and Toggle leaves locked cells unchanged.
    /// </summary>
    [RelayCommand]
    private void ToggleCell(FillAttendanceCellViewModel? cell) => cell?.Toggle();
}
