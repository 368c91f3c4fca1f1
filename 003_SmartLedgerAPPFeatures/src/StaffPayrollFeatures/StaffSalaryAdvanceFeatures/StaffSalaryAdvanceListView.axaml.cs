/*
 * Avalonia user control that asks its list view model to load data each time the control is
 * attached to the visual tree.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.StaffSalaryAdvanceFeatures
{
    public partial class StaffSalaryAdvanceListView : UserControl
    {
        public StaffSalaryAdvanceListView()
        {
            InitializeComponent();
            AttachedToVisualTree += async (_, _) =>
            {
                // Nothing loads when DataContext is null or another type.
                if (DataContext is StaffSalaryAdvanceListViewModel vm)
                {
                    await vm.LoadDataAsync();
                }
            };
        }
    }
}
