/*
 * Avalonia window that gives its exchange-rate form view model a way to close the window once it
 * becomes the data context.
 */
using Avalonia.Controls;
using System;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.ExchangeRateFeatures;

public partial class ExchangeRateCreateView : Window
{
    public ExchangeRateCreateView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is ExchangeRateFormViewModel vm)
        {
            // The ??= keeps any CloseAction the view model already holds and sets it only when it
            // is null.
            vm.CloseAction ??= () => Close();
        }
    }
}
