/*
 * Supplier edit window that hands its own Close to a SupplierFormViewModel data context, so the
 * view model can shut the window.
 */
using Avalonia.Controls;
using SmartLedgerAPP.Features.MasterSetupFeatures.SupplierFeatures;
using System;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.SupplierFeatures;

public partial class SupplierEditView : Window
{
    public SupplierEditView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (DataContext is SupplierFormViewModel vm)
        {
            // ??= leaves a CloseAction that is already set in place.
            vm.CloseAction ??= () => Close();
        }
    }
}
