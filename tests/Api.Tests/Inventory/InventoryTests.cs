/*
 * Exercises the raw-material and product stock flow end to end through the API: purchase orders,
 * goods receipts, issues, manual damage, receipt adjustments with replacements, finished-goods
 * production, and the movement ledger with its rebuild. Each test seeds its own supplier, raw
 * material, staff and product directly in the database. It then drives every movement through the
 * Ok and Refused helpers, which share one lazily signed-in user. Stock is read back after each
 * step, so every expected balance is a running sum of that test's own movements.
 */
using Database.AppDbContextModels;
using Domain.Features.InventoryFeatures.FinishedGoodsProductionFeatures;
using Domain.Features.InventoryFeatures.ProductStockBalanceFeatures;
using Domain.Features.InventoryFeatures.RawMaterialIssueFeatures;
using Domain.Features.InventoryFeatures.RmAdjustmentFeatures;
using Domain.Features.InventoryFeatures.RmPurchaseFeatures;
using Domain.Features.InventoryFeatures.RmPurchaseReceiptFeatures;
using Domain.Features.InventoryFeatures.RmStockBalanceFeatures;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Models;

namespace Api.Tests;

/// <summary>
/// Purchasing, receipts, issues, adjustments, replacements, production and the stock balances,
/// through the running API. Each test works on its own raw material / product, so balances start at 0.
/// </summary>
[Collection("api")]
public class InventoryTests(ApiFixture api)
{
    /// <summary>
    /// This is computed once, and every date in these tests is today. That lets a ledger query with
    /// FromDate = ToDate = Today still see the test's own movements.
    /// </summary>
    private static readonly DateOnly Today = DateOnly.FromDateTime(DateTime.Today);
    /// <summary>
    /// The field is static and filled on first use, so all tests in the class share one sign-in
    /// even though xUnit makes a new instance per test.
    /// </summary>
    private static Task<SignedInUser>? _user;

    /// <summary>
    /// Signs in on first use, then posts. The reply is returned whatever its status, so callers
    /// decide what counts as success.
    /// </summary>
    private async Task<ApiReply<T>> Post<T>(string endpoint, object? payload) =>
        await (await (_user ??= api.CreateUserAndSignInAsync())).Client.PostAsync<T>(endpoint, payload);

    private async Task<T> Ok<T>(string endpoint, object? payload)
    {
        var reply = await Post<T>(endpoint, payload);
        // The failure message carries the endpoint and the whole reply, so a failing step shows
        // what the API answered.
        Assert.True(reply.Result?.IsSuccess == true, $"{endpoint}: {reply}");
        return reply.Result!.Data!;
    }

    /// <summary>
    /// Checks only that the reply is not a success; the status code and response type are not
    /// asserted.
    /// </summary>
    private async Task Refused<T>(string endpoint, object? payload) =>
        Assert.False((await Post<T>(endpoint, payload)).Result!.IsSuccess);

    // ---- arrange: master rows (their own CRUD belongs to other features) ----

    private record Masters(int SupplierId, string SupplierName, int RawMaterialId, int StaffId, int ProductId);

    private async Task<Masters> SeedAsync()
    {
        // A ten-hex-character tag makes every code and name unique. Searching by supplier name or
        // material code therefore finds only this test's rows, and its balances start at 0.
        var tag = Guid.NewGuid().ToString("N")[..10];
        await using var db = api.NewDbContext();
        var now = DateTime.Now;
        var supplier = new Supplier { SupplierCode = "S" + tag, Name = "Supplier " + tag, IsActive = true, CreatedDate = now };
        // MinStockLevel 10 is what makes a balance of 7 show Low status in the manual damage test.
        var rm = new RawMaterial { RmCode = "R" + tag, Name = "Preform " + tag, MinStockLevel = 10, CreatedDate = now };
        var staff = new Staff { StaffCode = "ST" + tag, Name = "Staff " + tag, Gender = "Male", Nrc = "12/ABC(N)123456", Position = "Clerk", Address = "-", Phone = "09", Dob = new DateOnly(1990, 1, 1), JoinDate = Today, CreatedDate = now };
        var product = new PurifiedWaterProduct { ProductCode = "P" + tag, ProductName = "Water " + tag, ActiveFg = true, CreatedDate = now };
        db.AddRange(supplier, rm, staff, product);
        await db.SaveChangesAsync();
        // The ids are read after SaveChangesAsync, by which point EF Core has filled in the
        // generated keys.
        return new Masters(supplier.Id, supplier.Name, rm.Id, staff.Id, product.Id);
    }

    /// <summary>
    /// Builds one line where requested and ordered both equal qty, at a price of 5 less a discount
    /// of 3. For qty 10 the expected total is 10 × 5 − 3 = 47.
    /// </summary>
    private static RmPurchaseRequestModel Order(Masters m, decimal qty) => new()
    {
        SupplierId = m.SupplierId, PurchaseDate = Today, RequestedBy = m.StaffId,
        Items = { new RmPurchaseItemRequestModel { RawMaterialId = m.RawMaterialId, RequestedQty = qty, OrderedQty = qty, UnitPrice = 5, Discount = 3 } }
    };

    private async Task<RmPurchaseResponseModel> FindOrderAsync(Masters m)
    {
        var page = await Ok<PagingResponse<RmPurchaseResponseModel>>("api/RmPurchase/getAllPaginated",
            new RmPurchaseListRequestModel { PageSetting = new PageSettingModel { SearchValue = m.SupplierName } });
        // Assert.Single fails if the supplier has no order or more than one, so each seed may hold
        // only one live order at a time.
        return Assert.Single(page.DataList);
    }

    /// <summary>Orders and fully receives qty of the seeded raw material; returns the receipt id.</summary>
    private async Task<int> ReceiveAsync(Masters m, decimal qty)
    {
        await Ok<RmPurchaseResponseModel>("api/RmPurchase/Create", Order(m, qty));
        var order = await FindOrderAsync(m);
        var summary = await Ok<RmPurchaseReceiptSummaryResponseModel>("api/RmPurchaseReceipt/Create",
            new RmPurchaseReceiptRequestModel { RmPurchaseId = order.Id, ReceivedQty = qty, ReceiptDate = Today });
        // A freshly created order that is received once has a single history row, which is the new
        // receipt.
        return summary.History[0].Id;
    }

    private async Task<RmStockBalanceResponseModel> RmBalanceAsync(int rawMaterialId)
    {
        var all = await Ok<List<RmStockBalanceResponseModel>>("api/RmStockBalance/GetAll", new object());
        // GetAll lists every raw material's balance, including rows from other tests, and the
        // filter picks this one.
        return Assert.Single(all, x => x.RawMaterialId == rawMaterialId);
    }

    private async Task<decimal> CurrentStockAsync(int rawMaterialId) =>
        await Ok<decimal>("api/RawMaterialIssue/GetCurrentStock", rawMaterialId);

    private RawMaterialIssueRequestModel Issue(Masters m, decimal qty) => new()
    {
        RawMaterialId = m.RawMaterialId, ProductId = m.ProductId, RequiredQuantity = qty, IssuedQuantity = qty,
        IssueDate = Today, RequestedByStaffId = m.StaffId, IssuedByStaffId = m.StaffId
    };

    // ---- jobs ----

    [Fact]
    public async Task Purchase_order_is_created_listed_read_updated_and_deleted()
    {
        var m = await SeedAsync();
        await Ok<RmPurchaseResponseModel>("api/RmPurchase/Create", Order(m, 10));

        var listed = await FindOrderAsync(m);
        Assert.Equal(47m, listed.TotalAmount);
        Assert.Equal(1, listed.TotalItems);

        var order = await Ok<RmPurchaseResponseModel>("api/RmPurchase/GetById", listed.Id);
        Assert.Equal(m.SupplierName, order.SupplierName);
        Assert.Equal(m.RawMaterialId, Assert.Single(order.Items).RawMaterialId);

        var update = Order(m, 20);
        update.Id = order.Id;
        await Ok<RmPurchaseResponseModel>("api/RmPurchase/Update", update);
        // Reading back by id after the update shows the single line's ordered quantity went from
        // 10 to 20.
        Assert.Equal(20m, Assert.Single((await Ok<RmPurchaseResponseModel>("api/RmPurchase/GetById", order.Id)).Items).OrderedQty);

        await Ok<RmPurchaseResponseModel>("api/RmPurchase/Delete", order.Id);
        // Once deleted, the order can no longer be read by id.
        await Refused<RmPurchaseResponseModel>("api/RmPurchase/GetById", order.Id);
    }

    [Fact]
    public async Task Goods_receipt_adds_stock_and_completes_the_order()
    {
        var m = await SeedAsync();
        await Ok<RmPurchaseResponseModel>("api/RmPurchase/Create", Order(m, 100));
        var order = await FindOrderAsync(m);

        var before = await Ok<RmPurchaseReceiptSummaryResponseModel>("api/RmPurchaseReceipt/GetSummary", order.Id);
        Assert.Equal(100m, before.RemainingQty);

        var part = await Ok<RmPurchaseReceiptSummaryResponseModel>("api/RmPurchaseReceipt/Create",
            new RmPurchaseReceiptRequestModel { RmPurchaseId = order.Id, ReceivedQty = 60, ReceiptDate = Today });
        // Receiving 60 of 100 leaves 40 to receive and puts 60 into stock.
        Assert.Equal(40m, part.RemainingQty);
        Assert.Equal(60m, await CurrentStockAsync(m.RawMaterialId));

        // 41 exceeds the 40 still outstanding, so this receipt is refused.
        await Refused<RmPurchaseReceiptSummaryResponseModel>("api/RmPurchaseReceipt/Create",
            new RmPurchaseReceiptRequestModel { RmPurchaseId = order.Id, ReceivedQty = 41, ReceiptDate = Today });

        var full = await Ok<RmPurchaseReceiptSummaryResponseModel>("api/RmPurchaseReceipt/Create",
            new RmPurchaseReceiptRequestModel { RmPurchaseId = order.Id, ReceivedQty = 40, ReceiptDate = Today });
        // The second receipt of 40 clears the remainder. The status becomes RECEIVED, the history
        // holds both receipts, and stock reaches 60 + 40 = 100.
        Assert.Equal("RECEIVED", full.Status);
        Assert.Equal(2, full.History.Count);
        Assert.Equal(100m, await CurrentStockAsync(m.RawMaterialId));
    }

    [Fact]
    public async Task Updating_a_received_order_keeps_its_receipts()
    {
        var m = await SeedAsync();
        await Ok<RmPurchaseResponseModel>("api/RmPurchase/Create", Order(m, 10));
        var order = await FindOrderAsync(m);
        var received = await Ok<RmPurchaseReceiptSummaryResponseModel>("api/RmPurchaseReceipt/Create",
            new RmPurchaseReceiptRequestModel { RmPurchaseId = order.Id, ReceivedQty = 4, ReceiptDate = Today });
        // The update keeps qty 10, and giving the line the stored item's id addresses the item
        // that already has 4 received.
        var update = Order(m, 10);
        update.Id = order.Id;
        update.Reason = "changed";
        update.Items[0].Id = Assert.Single((await Ok<RmPurchaseResponseModel>("api/RmPurchase/GetById", order.Id)).Items).Id;

        await Ok<RmPurchaseResponseModel>("api/RmPurchase/Update", update);

        var summary = await Ok<RmPurchaseReceiptSummaryResponseModel>("api/RmPurchaseReceipt/GetSummary", order.Id);
        // Received stays at 4 and remaining is 10 − 4 = 6, so updating a received order does not
        // reset its receipts.
        Assert.Equal((4m, 6m), (summary.TotalReceivedQty, summary.RemainingQty));
        Assert.True((await Ok<RmPurchaseResponseModel>("api/RmPurchase/GetById", order.Id)).HasReceipts);
        // 7 exceeds the remaining 6, so this receipt is refused.
        await Refused<RmPurchaseReceiptSummaryResponseModel>("api/RmPurchaseReceipt/Create",
            new RmPurchaseReceiptRequestModel { RmPurchaseId = order.Id, ReceivedQty = 7, ReceiptDate = Today });

        // An update that no longer holds the received item removes it; its receipt row stays.
        update.Items[0].Id = 0;
        await Ok<RmPurchaseResponseModel>("api/RmPurchase/Update", update);
        await using var db = api.NewDbContext();
        // The check goes straight to the database, using the receipt id saved from the first
        // receipt.
        Assert.True(await db.RmPurchaseReceipts.AnyAsync(r => r.Id == received.History[0].Id));
    }

    [Fact]
    public async Task Raw_material_issue_removes_stock_and_gives_it_back_on_update_and_delete()
    {
        var m = await SeedAsync();
        await ReceiveAsync(m, 50);

        var issue = await Ok<RawMaterialIssueResponseModel>("api/RawMaterialIssue/Create", Issue(m, 30));
        // 50 received − 30 issued = 20, and the issue reports the same remaining quantity.
        Assert.Equal(20m, await CurrentStockAsync(m.RawMaterialId));
        Assert.Equal(20m, issue.RemainingQuantity);

        var update = Issue(m, 10);
        update.Id = issue.Id;
        await Ok<RawMaterialIssueResponseModel>("api/RawMaterialIssue/Update", update);
        // Lowering the issue from 30 to 10 returns 20 to stock: 50 − 10 = 40.
        Assert.Equal(40m, await CurrentStockAsync(m.RawMaterialId));

        var read = await Ok<RawMaterialIssueResponseModel>("api/RawMaterialIssue/GetById", issue.Id);
        Assert.Equal(10m, read.IssuedQuantity);
        // GetAll takes the issue number as its whole body, while the paged list takes it as
        // SearchValue.
        Assert.Contains(await Ok<List<RawMaterialIssueResponseModel>>("api/RawMaterialIssue/GetAll", issue.IssueNo), x => x.Id == issue.Id);
        var page = await Ok<PagingResponse<RawMaterialIssueResponseModel>>("api/RawMaterialIssue/getAllPaginated",
            new RawMaterialIssueListRequestModel { PageSetting = new PageSettingModel { SearchValue = issue.IssueNo } });
        Assert.Contains(page.DataList, x => x.Id == issue.Id);

        await Ok<bool>("api/RawMaterialIssue/Delete", issue.Id);
        // Deleting the issue gives back the remaining 10, restoring the full 50.
        Assert.Equal(50m, await CurrentStockAsync(m.RawMaterialId));
    }

    [Fact]
    public async Task An_issue_larger_than_the_balance_is_refused_and_leaves_the_balance()
    {
        var m = await SeedAsync();
        await ReceiveAsync(m, 5);

        await Refused<RawMaterialIssueResponseModel>("api/RawMaterialIssue/Create", Issue(m, 6));

        // The balance stays at 5, so the refused issue wrote no part of its movement.
        Assert.Equal(5m, await CurrentStockAsync(m.RawMaterialId));
    }

    [Fact]
    public async Task Manual_damage_lowers_the_raw_material_balance()
    {
        var m = await SeedAsync();
        await ReceiveAsync(m, 12);

        await Ok<RmManualDamageResponseModel>("api/RmStockBalance/RecordDamage",
            new RmManualDamageRequestModel { RawMaterialId = m.RawMaterialId, DamagedQty = 5, DamageDate = Today, Reason = "wet" });

        var balance = await RmBalanceAsync(m.RawMaterialId);
        // 12 − 5 = 7 is below the seeded MinStockLevel of 10, hence Low.
        Assert.Equal((7m, 5m, RmStockStatus.Low), (balance.CurrentBalance, balance.TotalDamaged, balance.Status));
        var page = await Ok<PagingResponse<RmStockBalanceResponseModel>>("api/RmStockBalance/getAllPaginated",
            new RmStockBalanceListRequestModel { PageSetting = new PageSettingModel { SearchValue = balance.RmCode } });
        Assert.Equal(7m, Assert.Single(page.DataList).CurrentBalance);
    }

    [Fact]
    public async Task Adjustment_books_damage_on_a_receipt_and_replacements_bring_it_back()
    {
        var m = await SeedAsync();
        var receiptId = await ReceiveAsync(m, 100);

        // Before any adjustment, this receipt shows nothing already adjusted.
        var lookup = await Ok<List<RmPurchaseReceiptLookupResponseModel>>("api/RmAdjustment/GetPurchaseReceiptLookup", new object());
        Assert.Equal(0m, Assert.Single(lookup, x => x.Id == receiptId).AlreadyAdjustedQty);

        var adjustment = await Ok<RmAdjustmentResponseModel>("api/RmAdjustment/Create", new RmAdjustmentRequestModel
        { PurchaseReceiptId = receiptId, AdjustmentDate = Today, ReceivedQty = 100, DamagedQty = 10, QtyToExchange = 8 });
        // The new adjustment takes the supplier of the receipt's order and starts as PENDING. Its
        // 10 damaged units leave stock (100 → 90) and count as adjusted on the receipt.
        Assert.Equal((m.SupplierName, "PENDING"), (adjustment.SupplierName, adjustment.Status));
        Assert.Equal(90m, await CurrentStockAsync(m.RawMaterialId));
        lookup = await Ok<List<RmPurchaseReceiptLookupResponseModel>>("api/RmAdjustment/GetPurchaseReceiptLookup", new object());
        Assert.Equal(10m, Assert.Single(lookup, x => x.Id == receiptId).AlreadyAdjustedQty);

        var updated = await Ok<RmAdjustmentResponseModel>("api/RmAdjustment/Update", new RmAdjustmentRequestModel
        { Id = adjustment.Id, PurchaseReceiptId = receiptId, AdjustmentDate = Today, ReceivedQty = 100, DamagedQty = 12, QtyToExchange = 8 });
        Assert.Equal(12m, updated.DamagedQty);
        // Raising the damage from 10 to 12 moves stock to 100 − 12 = 88, so the update replaces
        // the damaged amount rather than adding to it.
        Assert.Equal(88m, await CurrentStockAsync(m.RawMaterialId));

        var afterReplacement = await Ok<RmAdjustmentResponseModel>("api/RmAdjustment/CreateReplacement",
            new RmAdjustmentReplacementRequestModel { RmAdjustmentId = adjustment.Id, ReplacedQty = 5, ReplacementDate = Today, ReceivedBy = m.StaffId });
        Assert.Equal(5m, afterReplacement.QtyReplaced);
        // Replacing 5 of the 8 to exchange adds them back (88 + 5 = 93) and leaves 8 − 5 = 3
        // pending.
        Assert.Equal(93m, await CurrentStockAsync(m.RawMaterialId));
        Assert.Equal(3m, (await RmBalanceAsync(m.RawMaterialId)).PendingReplacementQty);
        // 4 exceeds the 3 still pending, so the second replacement is refused.
        await Refused<RmAdjustmentResponseModel>("api/RmAdjustment/CreateReplacement",
            new RmAdjustmentReplacementRequestModel { RmAdjustmentId = adjustment.Id, ReplacedQty = 4, ReplacementDate = Today });

        var history = await Ok<List<RmAdjustmentReplacementResponseModel>>("api/RmAdjustment/GetReplacements", adjustment.Id);
        Assert.Equal(5m, Assert.Single(history).ReplacedQty);
        Assert.Equal(adjustment.AdjustmentNo, (await Ok<RmAdjustmentResponseModel>("api/RmAdjustment/GetById", adjustment.Id)).AdjustmentNo);
        Assert.Contains(await Ok<List<RmAdjustmentResponseModel>>("api/RmAdjustment/GetAll", adjustment.AdjustmentNo), x => x.Id == adjustment.Id);
        var page = await Ok<PagingResponse<RmAdjustmentResponseModel>>("api/RmAdjustment/getAllPaginated",
            new RmAdjustmentListRequestModel { PageSetting = new PageSettingModel { SearchValue = adjustment.AdjustmentNo } });
        Assert.Single(page.DataList);

        // Deleting the adjustment undoes both its damage and its replacement: 93 + 12 − 5 = 100.
        await Ok<bool>("api/RmAdjustment/Delete", adjustment.Id);
        Assert.Equal(100m, await CurrentStockAsync(m.RawMaterialId));
    }

    [Fact]
    public async Task Ledger_lists_the_movements_and_rebuild_gives_the_same_balances()
    {
        var m = await SeedAsync();
        var receiptId = await ReceiveAsync(m, 100);
        await Ok<RawMaterialIssueResponseModel>("api/RawMaterialIssue/Create", Issue(m, 30));
        await Ok<RmManualDamageResponseModel>("api/RmStockBalance/RecordDamage",
            new RmManualDamageRequestModel { RawMaterialId = m.RawMaterialId, DamagedQty = 5, DamageDate = Today });
        var adjustment = await Ok<RmAdjustmentResponseModel>("api/RmAdjustment/Create", new RmAdjustmentRequestModel
        { PurchaseReceiptId = receiptId, AdjustmentDate = Today, ReceivedQty = 100, DamagedQty = 10, QtyToExchange = 10 });
        await Ok<RmAdjustmentResponseModel>("api/RmAdjustment/CreateReplacement",
            new RmAdjustmentReplacementRequestModel { RmAdjustmentId = adjustment.Id, ReplacedQty = 4, ReplacementDate = Today });

        var ledger = await Ok<List<RmStockLedgerResponseModel>>("api/RmStockBalance/GetLedger",
            new RmStockLedgerRequestModel { RawMaterialId = m.RawMaterialId, FromDate = Today, ToDate = Today });
        // In id order the movements are the receipt, the issue, the manual damage, the adjustment
        // damage and the replacement, so the balance is 100 − 30 − 5 − 10 + 4 = 59.
        Assert.Equal(new[] { 100m, -30m, -5m, -10m, 4m }, ledger.OrderBy(x => x.Id).Select(x => x.QtyChange));
        Assert.Equal(59m, ledger.OrderBy(x => x.Id).Last().BalanceAfter);
        var damages = await Ok<List<RmStockLedgerResponseModel>>("api/RmStockBalance/GetLedger",
            new RmStockLedgerRequestModel { RawMaterialId = m.RawMaterialId, MovementType = "DAMAGE" });
        Assert.Equal(2, damages.Count);

        var before = await RmBalanceAsync(m.RawMaterialId);
        // Only a lower bound of 5, this test's movement count, is asserted, because other tests'
        // rows can raise the number Rebuild returns.
        Assert.True(await Ok<int>("api/RmStockBalance/Rebuild", new object()) >= 5);
        var after = await RmBalanceAsync(m.RawMaterialId);
        // This query has no date filter, yet it can match the earlier Today-only ledger because
        // every movement here is dated today.
        var rebuilt = await Ok<List<RmStockLedgerResponseModel>>("api/RmStockBalance/GetLedger", new RmStockLedgerRequestModel { RawMaterialId = m.RawMaterialId });

        // The balance must be the same before and after the rebuild. The ledger comparison ignores
        // collection order and leaves out Id and BalanceAfter.
        Assert.Equivalent(before, after);
        Assert.Equivalent(ledger.Select(x => (x.MovementType, x.SourceTable, x.SourceId, x.QtyChange)),
            rebuilt.Select(x => (x.MovementType, x.SourceTable, x.SourceId, x.QtyChange)));
        // Pending replacement is 10 to exchange − 4 replaced = 6.
        Assert.Equal((59m, 100m, 30m, 5m, 4m, 6m),
            (after.CurrentBalance, after.TotalReceived, after.TotalWithdrawn, after.TotalDamaged, after.TotalReplaced, after.PendingReplacementQty));
    }

    [Fact]
    public async Task Production_adds_product_stock_and_keeps_its_raw_material_consumptions()
    {
        var m = await SeedAsync();
        await ReceiveAsync(m, 50);
        var issue = await Ok<RawMaterialIssueResponseModel>("api/RawMaterialIssue/Create", Issue(m, 20));

        // The product's available issues must include the one just made for it.
        var available = await Ok<List<RawMaterialIssueResponseModel>>("api/FinishedGoodsProduction/GetAvailableRawMaterialIssues", m.ProductId);
        Assert.Contains(available, x => x.Id == issue.Id);

        // The consumption links this production to the issue and uses all 20 units issued.
        var request = new FinishedGoodsProductionRequestModel
        {
            ProductId = m.ProductId, ProductionDate = Today, ProducedQty = 500, DamagedQty = 20, InspectorStaffId = m.StaffId,
            RmConsumptions = { new ProductionRmConsumptionRequestModel { RmWithdrawalId = issue.Id, RawMaterialId = m.RawMaterialId, UsedQty = 20 } }
        };
        var production = await Ok<FinishedGoodsProductionResponseModel>("api/FinishedGoodsProduction/Create", request);
        // Net good quantity is 500 produced − 20 damaged = 480, and the linked consumption makes
        // IsRmLinked true.
        Assert.Equal((480m, true), (production.NetGoodQty, production.IsRmLinked));
        Assert.Equal((480m, 20m), await ProductStockAsync(m.ProductId));

        request.Id = production.Id;
        request.ProducedQty = 450;
        await Ok<FinishedGoodsProductionResponseModel>("api/FinishedGoodsProduction/Update", request);
        // Lowering production to 450 with the same damage gives 450 − 20 = 430, while the damaged
        // total stays 20.
        Assert.Equal((430m, 20m), await ProductStockAsync(m.ProductId));

        // The consumption survives the update and still names the issue it drew on.
        var consumption = Assert.Single(await Ok<List<ProductionRmConsumptionResponseModel>>("api/FinishedGoodsProduction/GetConsumptions", production.Id));
        Assert.Equal(issue.IssueNo, consumption.IssueNo);
        Assert.Equal(450m, (await Ok<FinishedGoodsProductionResponseModel>("api/FinishedGoodsProduction/GetById", production.Id)).ProducedQty);
        Assert.Contains(await Ok<List<FinishedGoodsProductionResponseModel>>("api/FinishedGoodsProduction/GetAll", production.ProductionNo), x => x.Id == production.Id);
        var page = await Ok<PagingResponse<FinishedGoodsProductionResponseModel>>("api/FinishedGoodsProduction/getAllPaginated",
            new FinishedGoodsProductionListRequestModel { PageSetting = new PageSettingModel { SearchValue = production.ProductionNo } });
        Assert.Single(page.DataList);
    }

    [Fact]
    public async Task Product_damage_lowers_product_stock_and_cannot_exceed_it()
    {
        var m = await SeedAsync();
        // Producing 100 with no damage gives the product a balance of 100 to damage against.
        await Ok<FinishedGoodsProductionResponseModel>("api/FinishedGoodsProduction/Create",
            new FinishedGoodsProductionRequestModel { ProductId = m.ProductId, ProductionDate = Today, ProducedQty = 100 });

        await Ok<ProductManualDamageResponseModel>("api/ProductStockBalance/RecordDamage",
            new ProductManualDamageRequestModel { ProductId = m.ProductId, DamagedQty = 15, DamageDate = Today });
        // After the first damage 85 remain, so damaging 86 is refused.
        await Refused<ProductManualDamageResponseModel>("api/ProductStockBalance/RecordDamage",
            new ProductManualDamageRequestModel { ProductId = m.ProductId, DamagedQty = 86, DamageDate = Today });

        // The result is 100 − 15 = 85 current and 15 damaged, unchanged by the refused request.
        Assert.Equal((85m, 15m), await ProductStockAsync(m.ProductId));
        var code = (await ProductBalanceAsync(m.ProductId)).ProductCode;
        var page = await Ok<PagingResponse<ProductStockBalanceResponseModel>>("api/ProductStockBalance/getAllPaginated",
            new ProductStockBalanceListRequestModel { PageSetting = new PageSettingModel { SearchValue = code } });
        Assert.Equal(85m, Assert.Single(page.DataList).CurrentBalance);
    }

    private async Task<ProductStockBalanceResponseModel> ProductBalanceAsync(int productId)
    {
        var all = await Ok<List<ProductStockBalanceResponseModel>>("api/ProductStockBalance/GetAll", new object());
        // GetAll returns every product's balance, and Single picks this test's product, failing if
        // it is absent.
        return Assert.Single(all, x => x.ProductId == productId);
    }

    /// <summary>
    /// Returns the current and damaged totals as a pair so a test can compare both in one assert.
    /// </summary>
    private async Task<(decimal Current, decimal Damaged)> ProductStockAsync(int productId)
    {
        var balance = await ProductBalanceAsync(productId);
        return (balance.CurrentBalance, balance.TotalDamaged);
    }
}
