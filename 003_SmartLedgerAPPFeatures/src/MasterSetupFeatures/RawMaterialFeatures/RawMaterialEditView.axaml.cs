/*
 * Avalonia window for editing a raw material that, once given a RawMaterialFormViewModel as its
 * data context, lets that view model close it.
 */
using System;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.RawMaterialFeatures;

public partial class RawMaterialEditView : Window
{
    public RawMaterialEditView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (DataContext is RawMaterialFormViewModel vm)
        {
            // The ??= assignment keeps any close callback already set on the view model and only
            // installs this window's Close when none exists.
            vm.CloseAction ??= () => Close();
        }
    }
}
