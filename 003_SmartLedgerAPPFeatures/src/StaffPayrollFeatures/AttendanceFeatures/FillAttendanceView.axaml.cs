/*
 * Attendance-filling window that, once its data context becomes a FillAttendanceViewModel, gives
 * that view model a way to close the window.
 */
using System;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;

public partial class FillAttendanceView : Window
{
    public FillAttendanceView()
    {
        InitializeComponent();
        UseCodeBuiltRows();
    }
    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (DataContext is FillAttendanceViewModel vm)
        {
            // The ??= operator keeps any CloseAction already set, so repeated data-context changes
            // don't replace it.
            vm.CloseAction ??= () => Close();
        }
    }
    
}
