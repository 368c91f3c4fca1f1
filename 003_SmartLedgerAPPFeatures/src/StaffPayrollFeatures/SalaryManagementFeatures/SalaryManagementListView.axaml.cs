/*
 * Avalonia user control whose constructor loads its markup-defined visual layout.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.SalaryManagementFeatures;

public partial class SalaryManagementListView : UserControl
{
    public SalaryManagementListView()
    {
        InitializeComponent();
    }
}
