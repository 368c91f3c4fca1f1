/*
 * Window for a new attendance bonus setting that, once it gets its form view model as data
 * context, lets that view model close the window.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;

public partial class AttendanceBonusSettingCreateView : Window
{
    public AttendanceBonusSettingCreateView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is AttendanceBonusSettingFormViewModel viewModel)
        {
            // Assigns only when no close action is set yet, so an existing one is kept.
            viewModel.CloseAction ??= () => Close();
        }
    }
}
