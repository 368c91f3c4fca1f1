/*
 * Code-behind for an Avalonia user control whose visual layout comes from its paired XAML markup,
 * loaded when the constructor calls InitializeComponent.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.SalaryPayoutFeatures;

public partial class SalaryPayoutListView : UserControl
{
    public SalaryPayoutListView()
    {
        InitializeComponent(true);
    }
}
