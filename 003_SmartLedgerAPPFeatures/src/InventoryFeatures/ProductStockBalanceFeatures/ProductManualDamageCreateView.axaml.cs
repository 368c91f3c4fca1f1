/*
 * Avalonia window for the manual damage form; once its data context is the form view model, it
 * hands that model a callback that closes this window.
 */
using System;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SmartLedgerAPP.Features.InventoryFeatures.ProductStockBalanceFeatures;

public partial class ProductManualDamageCreateView : Window
{
    public ProductManualDamageCreateView()
    {
        this.InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (DataContext is ProductManualDamageFormViewModel vm)
        {
            // The ??= keeps any close callback already set, so a reused view model stays bound to
            // the first window that claimed it.
            vm.CloseAction ??= () => Close();
        }
    }
}
