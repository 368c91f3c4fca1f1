/*
 * Code-behind for an Avalonia user control; its constructor only loads the layout declared in
 * XAML.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactions.Core;
using Avalonia.Xaml.Interactivity;



namespace SmartLedgerAPP.Features.InventoryFeatures.FinishedGoodsProductionFeatures;

public partial class FinishedGoodsProductionListView : UserControl
{
    public FinishedGoodsProductionListView()
    {
        // Builds the controls from the paired XAML; without this call the view stays empty.
        InitializeComponent();
    }
}
