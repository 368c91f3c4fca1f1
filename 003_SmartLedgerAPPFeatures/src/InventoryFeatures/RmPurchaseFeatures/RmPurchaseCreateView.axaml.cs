/*
 * Avalonia window for entering a new raw-material purchase, which hands its Close method to a
 * RmPurchaseFormViewModel data context as CloseAction.
 */
using System;
using Avalonia.Controls;
using SmartLedgerAPP.Features.InventoryFeatures.RmPurchaseFeatures;

namespace SmartLedgerAPP.Features.InventoryFeatures.RmPurchaseFeatures;

/// <summary>
/// RmPurchaseCreateView — ကုန်ကြမ်း အဝယ်စာရင်း အသစ်ထည့်သွင်း
/// </summary>
public partial class RmPurchaseCreateView : Window
{
    public RmPurchaseCreateView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        // The ??= keeps any CloseAction the view model already holds, and a data context of any
        // other type gets no close callback.
        if (DataContext is RmPurchaseFormViewModel vm)
            vm.CloseAction ??= () => Close();
    }
}
