/*
 * Window code-behind that, when a PositionFormViewModel becomes its DataContext and has no
 * CloseAction yet, sets that action to close this window.
 */
using System;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.PositionFeatures;

public partial class PositionEditView : Window
{
    public PositionEditView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        
        if (DataContext is PositionFormViewModel vm && vm.CloseAction == null)
        {
            vm.CloseAction = () => Close();
        }
    }
}
