/*
 * Code-behind for the inventory control, whose constructor just loads its XAML layout.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.InventoryFeatures;

public partial class InventoryView : UserControl
{
    public InventoryView()
    {
        InitializeComponent();
    }
}
