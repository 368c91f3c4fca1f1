/*
 * Shows the raw material issue dialog and, once it opens, lets its view model close it with a
 * result.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.InventoryFeatures.RawMaterialIssueFeatures;

public partial class RawMaterialIssueDialogView : Window
{
    public RawMaterialIssueDialogView()
    {
        InitializeComponent();
        // Hooking up on Opened still works if the DataContext is assigned after construction; any
        // other DataContext type gets no close hook.
        Opened += (_, _) =>
        {
            if (DataContext is RawMaterialIssueDialogViewModel vm)
            {
                vm.CloseAction = result => Close(result);
            }
        };
    }
}
