/*
 * Exercises the inventory screens — raw-material issue, finished-goods production, raw-material
 * adjustment and manual damage — against the API. Each test seeds data with Arrange, whose result
 * m carries the ids and names that the forms select by. After each save the test reads the
 * raw-material or product balance through RmBalance or ProductBalance and compares it with the
 * expected arithmetic. Create and edit go through shown dialog views and their commands. Lists are
 * searched by material or product name.
 */
using System.Collections.Specialized;
using Avalonia.Headless.XUnit;
using Domain.Features.InventoryFeatures.RawMaterialIssueFeatures;
using SmartLedgerAPP.Features.InventoryFeatures.FinishedGoodsProductionFeatures;
using SmartLedgerAPP.Features.InventoryFeatures.ProductStockBalanceFeatures;
using SmartLedgerAPP.Features.InventoryFeatures.RawMaterialIssueFeatures;
using SmartLedgerAPP.Features.InventoryFeatures.RmAdjustmentFeatures;
using SmartLedgerAPP.Features.InventoryFeatures.RmStockBalanceFeatures;

namespace Desktop.Tests;

public partial class StockScreenTests
{
    [AvaloniaFact]
    public async Task Rm_issue_is_created_against_the_shown_stock_edited_and_deleted()
    {
        // Seeds 50 units of raw-material stock. Tab 0 of the inventory page is the issue list.
        var m = await Arrange(rmStock: 50);
        var list = InventoryTab<RawMaterialIssueListViewModel>(0);
        var form = new RawMaterialIssueDialogViewModel();
        await form.InitializeForCreateAsync();
        var view = Show(new RawMaterialIssueDialogView { DataContext = form });
        form.SelectedCategory = form.Categories.Single(c => c.Id == m.CategoryId);
        form.SelectedRawMaterial = form.FilteredRawMaterials.Single(r => r.Id == m.RawMaterialId);
        // Required and issued quantities are both set to "20".
        form.RequiredQuantityText = form.IssuedQuantityText = "20";
        form.SelectedProduct = form.Products.Single(p => p.Id == m.ProductId);
        form.SelectedRequestedBy = form.SelectedIssuedBy = form.StaffOptions.Single(s => s.Id == m.StaffId);
        // Remaining quantity is the current stock minus the issue: 50 − 20 = 30.
        await Until(() => form.RemainingQuantity == 30, "current stock 50 less the 20 issued");
        await Submit(view, form.SaveCommand);

        var row = await Find(list.DataGrid, m.RawMaterialName, r => r.IssuedQuantity == 20);
        Assert.Equal(30m, (await RmBalance(m)).CurrentBalance);

        var edit = new RawMaterialIssueDialogViewModel();
        await edit.InitializeForEditAsync(row.Id);
        view = Show(new RawMaterialIssueDialogView { DataContext = edit });
        // The edit form, loaded with its own issue counted, must also show 30 remaining.
        await Until(() => edit.RemainingQuantity == 30, "stock with the issue");
        edit.IssuedQuantityText = "15";
        await Submit(view, edit.SaveCommand);
        // Lowering the issue from 20 to 15 gives 50 − 15 = 35.
        Assert.Equal(35m, (await RmBalance(m)).CurrentBalance);

        var doomed = new RawMaterialIssueDialogViewModel();
        await doomed.InitializeForEditAsync(row.Id);
        await Delete(new RawMaterialIssueDialogView { DataContext = doomed }, doomed.DeleteCommand);
        await Gone(list.DataGrid, m.RawMaterialName);
        // Deleting the issue restores the full 50.
        Assert.Equal(50m, (await RmBalance(m)).CurrentBalance);
    }

    [AvaloniaFact]
    public async Task Production_consumes_an_issue_and_raises_the_product_stock_then_is_edited()
    {
        var m = await Arrange(rmStock: 50);
        // An issue of 30 is created directly through the API, so the production form has an open
        // issue for the product.
        var issued = await Api.RawMaterialIssueCreate(new RawMaterialIssueRequestModel
        {
            RawMaterialId = m.RawMaterialId, ProductId = m.ProductId, RequiredQuantity = 30, IssuedQuantity = 30,
            IssueDate = Today, RequestedByStaffId = m.StaffId, IssuedByStaffId = m.StaffId
        });
        Assert.True(issued.IsSuccess, issued.Message);
        var list = InventoryTab<FinishedGoodsProductionListViewModel>(1);

        var form = new FinishedGoodsProductionDialogViewModel();
        await form.InitializeForCreateAsync();
        var view = Show(new FinishedGoodsProductionDialogView { DataContext = form });
        // Picking the product reloads the issue choices (cleared, then filled) for that product.
        var reloaded = false;
        // Subscribed before the product is picked so the Reset raised by the reload is not missed.
        form.RmIssues.CollectionChanged += (_, e) => reloaded |= e.Action == NotifyCollectionChangedAction.Reset;
        form.SelectedProduct = form.Products.Single(p => p.Id == m.ProductId);
        form.ProducedQtyText = "20";
        form.SelectedInspector = form.StaffOptions.Single(s => s.Id == m.StaffId);
        // Waits for both the reset and the refill to include this material's issue.
        await Until(() => reloaded && form.RmIssues.Any(i => i.RawMaterialId == m.RawMaterialId), "the product's open issues");
        form.SelectedRmIssue = form.RmIssues.Single(i => i.RawMaterialId == m.RawMaterialId);
        await Press(view, form.AddConsumptionCommand);
        // Adding the consumption copies the issued 30 as the used quantity, which is then lowered
        // to 25.
        Assert.Equal("30", Assert.Single(form.RmConsumptionList).UsedQtyText);
        form.RmConsumptionList[0].UsedQtyText = "25";
        await Submit(view, form.SaveCommand);

        var row = await Find(list.DataGrid, m.ProductName, r => r.ProducedQty == 20);
        // Product stock equals the 20 produced.
        Assert.Equal(20m, (await ProductBalance(m)).CurrentBalance);

        var edit = new FinishedGoodsProductionDialogViewModel();
        await edit.InitializeForEditAsync(row.Id);
        view = Show(new FinishedGoodsProductionDialogView { DataContext = edit });
        // The edit form must load the stored used quantity of 25.
        Assert.Equal("25", Assert.Single(edit.RmConsumptionList).UsedQtyText);
        edit.DamagedQtyText = "2";
        await Submit(view, edit.SaveCommand);
        await Find(list.DataGrid, m.ProductName, r => r.DamagedQty == 2 && r.NetGoodQty == 18);
        // Two damaged units give a net good quantity of 20 − 2 = 18, which becomes the product
        // balance.
        Assert.Equal(18m, (await ProductBalance(m)).CurrentBalance);
    }

    [AvaloniaFact]
    public async Task Rm_adjustment_against_a_receipt_gets_a_replacement_delivery_its_history_and_is_deleted()
    {
        var m = await Arrange();
        // Receives 80 units, creating the purchase receipt that the adjustment form offers.
        await ReceiveAsync(m, 80);
        var list = InventoryTab<RmAdjustmentListViewModel>(2);

        var form = new RmAdjustmentDialogViewModel();
        await form.InitializeForCreateAsync();
        var view = Show(new RmAdjustmentDialogView { DataContext = form });
        form.SelectedReceipt = form.PurchaseReceipts.Single(r => r.RawMaterialId == m.RawMaterialId);
        form.DamagedQtyInput = 10;
        form.QtyToExchangeInput = 10;
        form.Reason = "cracked";
        await Submit(view, form.SaveCommand);
        var row = await Find(list.DataGrid, m.RawMaterialName, r => r.DamagedQty == 10 && r.Status == "PENDING");
        // Ten damaged units leave 80 − 10 = 70, and the adjustment stays PENDING.
        Assert.Equal(70m, (await RmBalance(m)).CurrentBalance);

        var fill = new RmAdjustmentReplacementDialogViewModel();
        // allowFill true opens the dialog in delivery-entry mode.
        await fill.InitializeAsync(row, allowFill: true);
        var fillView = Show(new RmAdjustmentReplacementDialogView { DataContext = fill });
        fill.ReplacedQtyInput = 4;
        fill.SelectedReceivedBy = fill.StaffOptions.Single(s => s.Id == m.StaffId);
        await Submit(fillView, fill.SaveCommand);
        row = await Find(list.DataGrid, m.RawMaterialName, r => r.QtyReplaced == 4);
        // Four replaced units bring the balance back up to 70 + 4 = 74.
        Assert.Equal(74m, (await RmBalance(m)).CurrentBalance);

        var history = new RmAdjustmentReplacementDialogViewModel();
        // allowFill false opens the same dialog as history only. CanFillDelivery must be false,
        // and it must list the single 4-unit delivery.
        await history.InitializeAsync(row, allowFill: false);
        Assert.False(history.CanFillDelivery);
        Assert.Equal(4m, Assert.Single(history.History).ReplacedQty);

        var doomed = new RmAdjustmentDialogViewModel();
        await doomed.InitializeForEditAsync(row.Id);
        await Delete(new RmAdjustmentDialogView { DataContext = doomed }, doomed.DeleteCommand);
        await Gone(list.DataGrid, m.RawMaterialName);
    }

    [AvaloniaFact]
    public async Task Rm_damage_from_the_stock_balance_row_lowers_the_balance()
    {
        var m = await Arrange(rmStock: 40);
        var form = new RmManualDamageFormViewModel();
        form.LoadRawMaterial(await RmBalance(m));
        var view = Show(new RmManualDamageCreateView { DataContext = form });
        Assert.Equal(40m, form.CurrentBalance);
        form.Damage.DamagedQty = 5;
        form.Damage.Reason = "cracked";
        await Submit(view, form.CreateDamageCommand);
        var balance = await RmBalance(m);
        // Five damaged units give 40 − 5 = 35, and the total damaged becomes 5.
        Assert.Equal((35m, 5m), (balance.CurrentBalance, balance.TotalDamaged));
    }

    [AvaloniaFact]
    public async Task Product_damage_from_the_stock_balance_row_lowers_the_balance()
    {
        var m = await Arrange(productStock: 18);
        var form = new ProductManualDamageFormViewModel();
        form.LoadProduct(await ProductBalance(m));
        var view = Show(new ProductManualDamageCreateView { DataContext = form });
        form.Damage.DamagedQty = 3;
        form.Damage.Reason = "leak";
        await Submit(view, form.CreateDamageCommand);
        var balance = await ProductBalance(m);
        // Three damaged units give 18 − 3 = 15, and the total damaged becomes 3.
        Assert.Equal((15m, 3m), (balance.CurrentBalance, balance.TotalDamaged));
    }
}
