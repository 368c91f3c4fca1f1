/*
 * Window for the salary form; it gives its SalaryManagementFormViewModel a CloseAction that closes
 * this window unless one is already set.
 */
using System;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.SalaryManagementFeatures;

public partial class SalaryManagementFormView : Window
{
    public SalaryManagementFormView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is SalaryManagementFormViewModel vm)
        {
            vm.CloseAction ??= () => Close();
        }
    }
}
