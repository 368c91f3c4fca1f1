/*
 * Avalonia window that, once its data context is the receipt form view model, hands that view
 * model a callback that closes this window.
 */
using System;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.InventoryFeatures.RmPurchaseReceiptFeatures;

public partial class RmPurchaseReceiptView : Window
{
    public RmPurchaseReceiptView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is RmPurchaseReceiptFormViewModel vm)
        {
            // The callback is assigned only when CloseAction is null, so any callback already set
            // is kept.
            vm.CloseAction ??= () => Close();
        }
    }
}
