/*
 * Avalonia dialog window that, once opened, gives its view model a callback that closes the window
 * and returns the given result.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace SmartLedgerAPP.Features.InventoryFeatures.RmAdjustmentFeatures;

public partial class RmAdjustmentDialogView : Window
{
    public RmAdjustmentDialogView()
    {
        InitializeComponent();
        Opened += (_, _) =>
        {
            // If DataContext is not this view model type, no callback is set and the view model
            // cannot close the window.
            if (DataContext is RmAdjustmentDialogViewModel vm)
                vm.CloseAction = result => Close(result);
        };
    }
}
