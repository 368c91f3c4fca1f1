/*
 * Avalonia window that wires itself to a ProductUnitFormViewModel when one becomes its data
 * context, letting the view model close it and asking for a unit code.
 */
using Avalonia.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;
using System;
using Avalonia;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.ProductUnitFeatures;

public partial class ProductUnitCreateView : Window
{
    public ProductUnitCreateView()
    {
        InitializeComponent();
    }
    protected override void OnDataContextChanged(System.EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is SmartLedgerAPP.Features.MasterSetupFeatures.ProductUnitFeatures.ProductUnitFormViewModel vm)
        {
            // The ??= keeps any close action the view model already holds and only fills it when
            // null.
            vm.CloseAction ??= () => Close();
            // This runs on every data context change to a matching view model, not only the first.
            vm.GetNextUnitCode(); // Fetch the next unit code when the view model is attached
        }
    }
}
