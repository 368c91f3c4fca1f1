/*
 * Avalonia user control whose visual content is defined entirely in its paired XAML file.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Markup.Xaml;

namespace SmartLedgerAPP.Features.InventoryFeatures.ProductStockBalanceFeatures;

public partial class ProductStockBalanceListView : UserControl
{
    public ProductStockBalanceListView()
    {
        // Builds the control's child elements from that XAML markup when the control is
        // constructed.
        AvaloniaXamlLoader.Load(this);
    }
}
