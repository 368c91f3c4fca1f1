/*
 * Avalonia window that, once opened, lets its view model close it and hand back a result.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.StaffFeatures;

public partial class StaffEditView : Window
{
    public StaffEditView()
    {
        InitializeComponent();

        // Waiting for Opened picks up a DataContext set after construction; other DataContext
        // types get no close hook.
        Opened += (_, _) =>
        {
            if (DataContext is StaffFormViewModel vm)
                vm.CloseAction = result => Close(result);
        };
    }
}
