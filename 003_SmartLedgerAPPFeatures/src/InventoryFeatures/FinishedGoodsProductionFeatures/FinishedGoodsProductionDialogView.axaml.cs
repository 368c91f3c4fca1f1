/*
 * Avalonia dialog window that, once shown, lets its view model close it and pass back a result
 * through CloseAction.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.InventoryFeatures.FinishedGoodsProductionFeatures;

public partial class FinishedGoodsProductionDialogView : Window
{
    public FinishedGoodsProductionDialogView()
    {
        InitializeComponent();

        // Checked on Opened, so a DataContext set after construction is still found; any other
        // DataContext leaves CloseAction unassigned.
        Opened += (_, _) =>
        {
            if (DataContext is FinishedGoodsProductionDialogViewModel vm)
            {
                vm.CloseAction = result => Close(result);
            }
        };
    }
}
