/*
 * Avalonia window that, once its data context is a ProductUnitFormViewModel, gives that view model
 * a callback that closes this window.
 */
namespace SmartLedgerAPP.Features.MasterSetupFeatures.ProductUnitFeatures;

using System;
using Avalonia.Controls;

public partial class ProductUnitEditView : Window
{
    public ProductUnitEditView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (DataContext is ProductUnitFormViewModel vm)
        {
            // The ??= assigns only when CloseAction is null, so an existing close callback is
            // kept.
            vm.CloseAction ??= () => Close();
        }
    }
}
