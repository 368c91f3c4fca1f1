/*
 * Dialog window that, once opened, lets its view model close it with a result.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.InventoryFeatures.RmAdjustmentFeatures;

public partial class RmAdjustmentReplacementDialogView : Window
{
    public RmAdjustmentReplacementDialogView()
    {
        InitializeComponent();

        // DataContext is checked when the window opens; with any other type, CloseAction is never
        // set.
        Opened += (_, _) =>
        {
            if (DataContext is RmAdjustmentReplacementDialogViewModel viewModel)
            {
                viewModel.CloseAction = result => Close(result);
            }
        };
    }
}
