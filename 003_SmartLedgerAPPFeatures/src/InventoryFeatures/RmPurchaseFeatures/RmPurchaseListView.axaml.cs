/*
 * Avalonia user control whose constructor loads its paired AXAML layout.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.InventoryFeatures.RmPurchaseFeatures;

public partial class RmPurchaseListView : UserControl
{
    public RmPurchaseListView()
    {
        // Must run first, or the control shows no content.
        InitializeComponent();
    }
}
