/*
 * Hands the window's Close method to its RmPurchaseFormViewModel as CloseAction when that view
 * model becomes the DataContext.
 */
using System;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.InventoryFeatures.RmPurchaseFeatures;

public partial class RmPurchaseEditView : Window
{
    public RmPurchaseEditView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        // An existing CloseAction is kept, so a later DataContext change never replaces it.
        if (DataContext is RmPurchaseFormViewModel vm && vm.CloseAction == null)
            vm.CloseAction = () => Close();
    }
}
