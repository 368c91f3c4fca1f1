/*
 * Avalonia window for the attendance bonus setting form that lets its view model close it.
 */
using System;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;

public partial class AttendanceBonusSettingEditView : Window
{
    public AttendanceBonusSettingEditView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        // An existing CloseAction is kept, and any other data context, including null, wires
        // nothing.
        if (DataContext is AttendanceBonusSettingFormViewModel vm && vm.CloseAction == null)
        {
            vm.CloseAction = () => Close();
        }
    }
}
