/*
 * Avalonia user control code-behind whose constructor only loads the markup-defined layout.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.InventoryFeatures.RawMaterialIssueFeatures;

public partial class RawMaterialIssueListView : UserControl
{
    public RawMaterialIssueListView()
    {
        InitializeComponent();
    }
}
