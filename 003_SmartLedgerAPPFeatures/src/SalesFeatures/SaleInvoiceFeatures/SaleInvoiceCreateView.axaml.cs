/*
 * Avalonia window that lets a SaleInvoiceFormViewModel data context close it through the view
 * model's close action.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.SalesFeatures.SaleInvoiceFeatures;

public partial class SaleInvoiceCreateView : Window
{
    public SaleInvoiceCreateView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(System.EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (DataContext is SaleInvoiceFormViewModel vm)
        {
            // ??= keeps any close action the view model already has.
            vm.CloseAction ??= () => Close();
        }
    }
}
