/*
 * Avalonia user control whose constructor only loads its paired markup.
 */
using Avalonia.Controls;


namespace SmartLedgerAPP.Features.SalesFeatures.SaleInvoiceFeatures;
public partial class SaleInvoiceListView : UserControl
{
    public SaleInvoiceListView()
    {
        // Builds the markup-declared controls; without this the view stays empty.
        InitializeComponent();
    }
}
