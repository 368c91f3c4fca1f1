/*
 * Window that, once opened, lets its form view model close it and return a result through
 * CloseAction.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.StaffSalaryAdvanceFeatures;

public partial class StaffSalaryAdvanceEditView : Window
{
    public StaffSalaryAdvanceEditView()
    {
        InitializeComponent();

        Opened += (_, _) =>
        {
            // With any other DataContext type, or none, CloseAction stays unset.
            if (DataContext is StaffSalaryAdvanceFormViewModel vm)
            {
                vm.CloseAction = result => Close(result);
            }

        };
    }
}
