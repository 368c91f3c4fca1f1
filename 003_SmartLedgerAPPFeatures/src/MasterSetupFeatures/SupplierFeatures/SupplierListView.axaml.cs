/*
 * Avalonia user control whose constructor only loads its paired XAML layout.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.SupplierFeatures;

public partial class SupplierListView : UserControl
{
    public SupplierListView()
    {
        // Named child controls exist only after this call.
        InitializeComponent();
    }
}
