/*
 * Window for the sale invoice form that lets its view model close it once assigned as data
 * context.
 */
using System;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.SalesFeatures.SaleInvoiceFeatures;

public partial class SaleInvoiceEditView : Window
{
    public SaleInvoiceEditView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (DataContext is SaleInvoiceFormViewModel vm)
        {
            // ??= keeps any callback already set instead of replacing it.
            vm.CloseAction ??= () => Close();
        }
    }
}
