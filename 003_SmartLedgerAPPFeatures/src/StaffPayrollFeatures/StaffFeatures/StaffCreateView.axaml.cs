/*
 * Avalonia window that, once opened, lets a StaffFormViewModel data context close it and pass back
 * a result.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.StaffFeatures;

public partial class StaffCreateView : Window
{
    public StaffCreateView()
    {
        InitializeComponent();

        // DataContext is read on Opened so it can be set after construction; any other context
        // type leaves CloseAction unassigned.
        Opened += (_, _) =>
        {
            if (DataContext is StaffFormViewModel vm)
            {
                vm.CloseAction = result =>
                {
                    Close(result);
                };
            }
        };
    }
}
