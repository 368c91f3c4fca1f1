/*
 * Hosts the supplier form and lets its view model close this window.
 */
using System;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.SupplierFeatures;

public partial class SupplierCreateView : Window
{
    public SupplierCreateView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        // A close callback the view model already has is kept, not replaced.
        if (DataContext is SupplierFormViewModel vm && vm.CloseAction == null)
        {
            vm.CloseAction = () => Close();
        }
    }
}
