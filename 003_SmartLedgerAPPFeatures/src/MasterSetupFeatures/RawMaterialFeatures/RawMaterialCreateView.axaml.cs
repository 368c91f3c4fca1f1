/*
 * Window that gives its form view model a callback to close it once that model becomes the data
 * context.
 */
using System;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.RawMaterialFeatures;

public partial class RawMaterialCreateView : Window
{
    public RawMaterialCreateView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        // CloseAction is set only when it is null, so an existing handler is kept.
        if (DataContext is RawMaterialFormViewModel vm && vm.CloseAction == null)
            vm.CloseAction = () => Close();
    }
}
