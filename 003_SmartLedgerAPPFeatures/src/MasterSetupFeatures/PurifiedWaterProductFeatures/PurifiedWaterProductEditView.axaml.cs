/*
 * Edit window code-behind that gives a PurifiedWaterProductFormViewModel DataContext a CloseAction
 * closing this window, leaving an already set action unchanged.
 */
using System;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.PurifiedWaterProductFeatures;

public partial class PurifiedWaterProductEditView : Window
{
    public PurifiedWaterProductEditView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (DataContext is PurifiedWaterProductFormViewModel vm)
        {
            vm.CloseAction ??= () => Close();
        }
    }
}
