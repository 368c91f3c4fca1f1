/*
 * Avalonia window that lets an ExchangeRateFormViewModel data context close it through
 * CloseAction.
 */
using System;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.ExchangeRateFeatures;

public partial class ExchangeRateEditView : Window
{
    public ExchangeRateEditView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        // CloseAction inject ပါအောင် (Dialog Pattern အတိုင်း)
        if (DataContext is ExchangeRateFormViewModel vm)
        {
            // Using ??= keeps any CloseAction already assigned, so a handler set before binding is
            // not overwritten.
            vm.CloseAction ??= () =>
            {
                this.Close();
            };
        }
    }
}
