/*
 * Lets a SalaryDetailDialogViewModel close this dialog window through its CloseAction once it
 * becomes the data context.
 */
using Avalonia;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.SalaryManagementFeatures;

public partial class SalaryDetailDialogView : Window
{
    public SalaryDetailDialogView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(System.EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is SalaryDetailDialogViewModel vm)
        {
            // The ??= operator keeps any CloseAction already assigned rather than replacing it.
            vm.CloseAction ??= () => Close();
        }
    }
}
