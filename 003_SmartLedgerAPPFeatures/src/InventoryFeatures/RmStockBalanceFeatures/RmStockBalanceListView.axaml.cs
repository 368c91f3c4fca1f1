/*
 * Avalonia user control whose constructor only loads its paired XAML layout.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.InventoryFeatures.RmStockBalanceFeatures;

public partial class RmStockBalanceListView : UserControl
{
    public RmStockBalanceListView()
    {
        InitializeComponent();
    }
}
