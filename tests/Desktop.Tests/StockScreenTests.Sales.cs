/*
 * Drives the purchasing and sales page's dialogs against the API: a purchase order created with an
 * inline-added supplier, then edited and deleted; a goods receipt against an order; and a sale
 * invoice created, edited and deleted. Each test arranges its own master rows, opens the list tab,
 * fills a dialog's view model, presses the bound button, then reads back the list row or a stock
 * balance tab.
 */
using Avalonia.Headless.XUnit;
using Domain.Features.InventoryFeatures.RmPurchaseFeatures;
using SmartLedgerAPP.Features.InventoryFeatures.RmPurchaseFeatures;
using SmartLedgerAPP.Features.InventoryFeatures.RmPurchaseReceiptFeatures;
using SmartLedgerAPP.Features.MasterSetupFeatures.SupplierFeatures;
using SmartLedgerAPP.Features.SalesFeatures;
using SmartLedgerAPP.Features.SalesFeatures.SaleInvoiceFeatures;

namespace Desktop.Tests;

public partial class StockScreenTests
{
    /// <summary>
    /// Builds a fresh sales page and returns the list view model of sub-tab index; these tests use
    /// 0 for purchase orders and 1 for sale invoices.
    /// </summary>
    private static T SalesTab<T>(int index)
    {
        var page = new SalesViewModel();
        return OpenTab<T>(new SalesView { DataContext = page }, page.SubTabs, tab => page.SelectedSubTab = tab, index);
    }

    [AvaloniaFact]
    public async Task Purchase_order_with_a_supplier_added_inline_is_created_edited_and_deleted()
    {
        var m = await Arrange();
        var list = SalesTab<RmPurchaseListViewModel>(0);
        var form = new RmPurchaseFormViewModel();
        await form.InitializeForCreateAsync();
        var create = Show(new RmPurchaseCreateView { DataContext = form });

        // "+ new" beside the supplier: the supplier form saves, then the order form picks the new supplier.
        var supplierName = "Inline " + m.Tag;
        var supplier = new SupplierFormViewModel();
        await supplier.InitializeForCreateAsync();
        var supplierView = Show(new SupplierCreateView { DataContext = supplier });
        supplier.Supplier.Name = supplierName;
        await Submit(supplierView, supplier.CreateSupplierCommand);
        await Press(create, form.AddNewSupplierCommand);
        Assert.Equal(supplierName, form.SelectedSupplier?.Name);

        // The staff, category and raw material are picked from the form's loaded options by the
        // ids Arrange created; the category is set before the raw material is taken from
        // FilteredRawMaterialOptions.
        form.SelectedRequestedBy = form.StaffOptions.Single(s => s.Id == m.StaffId);
        var item = Assert.Single(form.Items);
        item.SelectedCategory = item.CategoryOptions.Single(c => c.Id == m.CategoryId);
        item.SelectedRawMaterial = item.FilteredRawMaterialOptions.Single(r => r.Id == m.RawMaterialId);
        (item.OrderedQty, item.UnitPrice, item.Discount) = (100, 50, 10);
        await Submit(create, form.CreateCommand);
        // The list is searched by the tagged supplier name, and the total 100 × 50 − 10 = 4990
        // shows the discount is taken off as an amount, not as a percent.
        var row = await Find(list.DataGrid, supplierName, r => r.TotalAmount == 4990);

        var edit = new RmPurchaseFormViewModel();
        await edit.InitializeForEditAsync(row.Id);
        var editView = Show(new RmPurchaseEditView { DataContext = edit });
        Assert.Equal(m.RawMaterialId, Assert.Single(edit.Items).SelectedRawMaterial?.Id);
        edit.Items[0].OrderedQty = 120;
        await Submit(editView, edit.UpdateCommand);
        // Raising the quantity to 120 gives 120 × 50 − 10 = 5990.
        await Find(list.DataGrid, supplierName, r => r.TotalAmount == 5990);

        // The delete runs from a second form loaded for the same order; Press shows the dialog
        // before it looks for the button, and Delete answers the confirmation.
        var doomed = new RmPurchaseFormViewModel();
        await doomed.InitializeForEditAsync(row.Id);
        await Delete(new RmPurchaseEditView { DataContext = doomed }, doomed.DeleteCommand);
        await Gone(list.DataGrid, supplierName);
    }

    [AvaloniaFact]
    public async Task Goods_receipt_from_the_order_row_raises_the_raw_material_balance()
    {
        var m = await Arrange();
        var list = SalesTab<RmPurchaseListViewModel>(0);
        // The order is placed straight through the API, so only the receipt dialog is driven on
        // screen.
        var ordered = await Api.RmPurchaseCreate(new RmPurchaseRequestModel
        {
            SupplierId = m.SupplierId, PurchaseDate = Today, RequestedBy = m.StaffId,
            Items = { new RmPurchaseItemRequestModel { RawMaterialId = m.RawMaterialId, RequestedQty = 100, OrderedQty = 100, UnitPrice = 5 } }
        });
        Assert.True(ordered.IsSuccess, ordered.Message);
        // Any row under this supplier name is the order, since Arrange makes a new supplier each
        // run.
        var row = await Find(list.DataGrid, m.SupplierName, _ => true);

        var form = new RmPurchaseReceiptFormViewModel();
        await form.InitializeAsync(row.Id);
        var view = Show(new RmPurchaseReceiptView { DataContext = form });
        Assert.Equal(100m, form.Summary!.RemainingQty);
        form.ReceivedQty = 60;
        form.SelectedReceivedBy = form.StaffOptions.Single(s => s.Id == m.StaffId);
        await Press(view, form.SaveCommand);

        // 100 − 60 = 40 remain, and the first history entry holds the 60 and the staff name
        // Arrange gave.
        Assert.Equal(40m, form.Summary.RemainingQty);
        Assert.Equal((60m, "Staff " + m.Tag), (form.Summary.History[0].ReceivedQty, form.Summary.History[0].ReceivedByName));
        // Arrange ran without rmStock, so the balance starts at 0 and 60 comes from this receipt
        // alone.
        Assert.Equal(60m, (await RmBalance(m)).CurrentBalance);
    }

    [AvaloniaFact]
    public async Task Sale_invoice_lowers_the_product_balance_and_edit_and_delete_move_it_back()
    {
        var m = await Arrange(productStock: 10);
        var list = SalesTab<SaleInvoiceListViewModel>(1);
        var form = new SaleInvoiceFormViewModel();
        await form.InitializeForCreateAsync();
        var view = Show(new SaleInvoiceCreateView { DataContext = form });
        form.SelectedVillage = form.Villages.Single(v => v.Id == m.VillageId);
        form.SelectedAgent = form.Agents.Single(a => a.Id == m.AgentId);
        form.SelectedProduct = form.Products.Single(p => p.Id == m.ProductId);
        (form.Qty, form.UnitPrice, form.PaymentMethod) = (4, 500, "Cash");
        await Submit(view, form.CreateCommand);

        // 4 × 500 = 2000, and the balance drops from 10 to 6.
        var row = await Find(list.DataGrid, m.ProductName, r => r.Amount == 2000);
        Assert.Equal(6m, (await ProductBalance(m)).CurrentBalance);

        var edit = new SaleInvoiceFormViewModel();
        await edit.InitializeForEditAsync(row.Id);
        var editView = Show(new SaleInvoiceEditView { DataContext = edit });
        edit.Qty = 6;
        await Submit(editView, edit.UpdateCommand);
        // Raising the quantity to 6 leaves 10 − 6 = 4, so the edit replaces the sold quantity
        // rather than adding to it.
        Assert.Equal(4m, (await ProductBalance(m)).CurrentBalance);

        var doomed = new SaleInvoiceFormViewModel();
        await doomed.InitializeForEditAsync(row.Id);
        await Delete(new SaleInvoiceEditView { DataContext = doomed }, doomed.DeleteCommand);
        await Gone(list.DataGrid, m.ProductName);
        Assert.Equal(10m, (await ProductBalance(m)).CurrentBalance);
    }
}
