using Avalonia.Controls;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures;

/// <summary>
/// Staff and payroll page: a sub-tab host like the Master Setup page.
/// </summary>
public partial class StaffPayrollView : UserControl
{
    public StaffPayrollView()
    {
        InitializeComponent();
    }
}
