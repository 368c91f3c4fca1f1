/*
 * Create window code-behind: when a PurifiedWaterProductFormViewModel becomes its DataContext and
 * its CloseAction is still null, that action is set to close this window.
 */
using System;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.PurifiedWaterProductFeatures;

public partial class PurifiedWaterProductCreateView : Window
{
    public PurifiedWaterProductCreateView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is PurifiedWaterProductFormViewModel vm && vm.CloseAction == null)
            vm.CloseAction = () => Close();
    }
}
