/*
 * Edit window code-behind: assigning a PricingTermFormViewModel as DataContext gives it a
 * CloseAction that closes this window, keeping any existing action.
 */
using Avalonia.Controls;
using System;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.PricingTermFeatures;

public partial class PricingTermEditView : Window
{
    public PricingTermEditView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is PricingTermFormViewModel vm)
        {
            vm.CloseAction ??= () => Close();
        }
    }
}
