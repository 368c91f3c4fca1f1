/*
 * Records goods receipts against raw-material purchases and reports receiving progress.
 * CreateReceiptAsync runs inside one database transaction: it checks the purchase and its first
 * active item, then enforces that the received total never exceeds the ordered quantity. It saves
 * the receipt, marks the purchase "RECEIVED" once nothing remains, and posts a stock movement to
 * the ledger service. The transaction commits only if that movement succeeds. BuildSummaryAsync
 * loads the purchase graph and computes totals and history, and both public methods use it to
 * produce their output. Soft-deleted purchases, items and receipts (DelFg) are excluded
 * throughout.
 */
using Database.AppDbContextModels;
using Domain.Features.InventoryFeatures.RmStockBalanceFeatures;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.InventoryFeatures.RmPurchaseReceiptFeatures;

public class RmPurchaseReceiptService : IRmPurchaseReceiptService
{
    private readonly AppDbContext _context;
    private readonly IBaseService _baseService;
    /// <summary>
    /// Ledger service that records the stock movement; its success decides whether the receipt
    /// transaction commits.
    /// </summary>
    private readonly IRmStockLedgerService _rmStockLedgerService;

    public RmPurchaseReceiptService(
        AppDbContext context,
        IBaseService baseService,
        IRmStockLedgerService rmStockLedgerService)
    {
        _context = context;
        _baseService = baseService;
        _rmStockLedgerService = rmStockLedgerService;
    }

    public async Task<Result<RmPurchaseReceiptSummaryResponseModel>> GetSummaryAsync(int rmPurchaseId)
    {
        try
        {
            var data = await BuildSummaryAsync(rmPurchaseId);

            // Null covers both a missing or deleted purchase and a purchase with no active items,
            // and both cases are reported as not found.
            if (data == null)
                return Result<RmPurchaseReceiptSummaryResponseModel>.NotFoundError(OtherExtensions.Format("{0} is not found.", "Purchase Order"));

            return Result<RmPurchaseReceiptSummaryResponseModel>.Success(data);
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<RmPurchaseReceiptSummaryResponseModel>> CreateReceiptAsync(RmPurchaseReceiptRequestModel request)
    {
        // The using declaration disposes the transaction when the method exits, including on the
        // early validation returns before any commit.
        using var transaction = await _context.Database.BeginTransactionAsync();
        try
        {
            var purchase = await _context.RmPurchases
                .FirstOrDefaultAsync(p => p.Id == request.RmPurchaseId && !p.DelFg);

            if (purchase == null)
                return Result<RmPurchaseReceiptSummaryResponseModel>.NotFoundError(OtherExtensions.Format("{0} is not found.", "Purchase Order"));

            // Only "CANCELLED" blocks receiving; a purchase already "RECEIVED" passes this check,
            // and the quantity check below then limits it.
            if (purchase.Status == "CANCELLED")
                return Result<RmPurchaseReceiptSummaryResponseModel>.ValidationError("ပယ်ဖျက်ထားသော အဝယ်စာရင်းအတွက် ပစ္စည်းလက်ခံ၍မရပါ။");

            // Receive against the first active item of this purchase.
            var item = await _context.RmPurchaseItems
                .FirstOrDefaultAsync(i => i.RmPurchaseId == request.RmPurchaseId && !i.DelFg);

            if (item == null)
                return Result<RmPurchaseReceiptSummaryResponseModel>.NotFoundError(OtherExtensions.Format("{0} is not found.", "Purchase Item"));

            // Calculate total received and remaining
            decimal totalReceived = (await _context.RmPurchaseReceipts
                .Where(r => r.PurchaseItemId == item.Id && !r.DelFg)
                .SumAsync(r => (decimal?)r.ReceivedQty)).GetValueOrDefault();

            decimal remaining = item.OrderedQty - totalReceived;

            // With ordered 100 and 60 already received, remaining is 40: a request for 50 is
            // rejected here, while 30 or 40 passes.
            if (request.ReceivedQty > remaining)
                return Result<RmPurchaseReceiptSummaryResponseModel>.ValidationError("မှာယူထားသော ပမာဏထက် ပိုမိုလက်ခံ၍မရပါ");

            // Create Receipt
            var now = _baseService.CurrentMyanmarDateTime;
            var newRemaining = remaining - request.ReceivedQty;
            // Following the example above, receiving 40 gives newRemaining 0, which counts as
            // fully received; receiving 30 leaves 10 outstanding.
            var isFullyReceived = newRemaining <= 0;
            var receipt = new RmPurchaseReceipt
            {
                PurchaseItemId = item.Id,
                ReceivedQty = request.ReceivedQty,
                RemainingQty = newRemaining < 0 ? 0 : newRemaining,
                RevisedExpectedDate = isFullyReceived ? null : request.RevisedExpectedDate,
                ReceivedBy = request.ReceivedBy,
                ReceiptDate = request.ReceiptDate,
                Remark = request.Remark,
                CreatedDate = now,
                DelFg = false
            };

            await _context.RmPurchaseReceipts.AddAsync(receipt);

            // The purchase is updated only on the receipt that exhausts the remaining quantity, so
            // partial receipts leave its status unchanged.
            if (isFullyReceived)
            {
                purchase.Status = "RECEIVED";
                purchase.ModifiedDate = now;
                _context.RmPurchases.Update(purchase);
            }

            // Saving before posting the movement lets receipt.Id carry the key written by the
            // database, which the ledger uses as its reference.
            await _context.SaveChangesAsync();

            var movementResult = await _rmStockLedgerService.PostMovementAsync(
                item.RawMaterialId,
                "RECEIPT",
                "rm_purchase_receipt",
                receipt.Id,
                receipt.ReceivedQty,
                receipt.ReceiptDate,
                receipt.CreatedBy,
                receipt.Remark);

            // A failed movement rolls back the receipt and any status change saved above, so no
            // receipt exists without its stock movement.
            if (!movementResult.IsSuccess)
            {
                await transaction.RollbackAsync();
                return Result<RmPurchaseReceiptSummaryResponseModel>.ValidationError(movementResult.Message);
            }

            await transaction.CommitAsync();

            // Runs after commit so the summary includes the new receipt; the null-forgiving
            // operator relies on the purchase and item found earlier in this call.
            var summary = await BuildSummaryAsync(request.RmPurchaseId);

            return Result<RmPurchaseReceiptSummaryResponseModel>.Success(summary!, OtherExtensions.Format("{0} is created successfully.", "Goods Receipt"));
        }
        catch (Exception)
        {
            // Any exception rolls back the open transaction before rethrowing, so partial writes
            // from this call are discarded.
            await transaction.RollbackAsync();
            throw;
        }
    }

    private async Task<RmPurchaseReceiptSummaryResponseModel?> BuildSummaryAsync(int rmPurchaseId)
    {
        // Both Include chains on Items use the same DelFg filter, so they load one filtered
        // collection for materials and receipts; receipts are filtered the same way.
        var purchase = await _context.RmPurchases
            .Include(p => p.Supplier)
            .Include(p => p.Items.Where(i => !i.DelFg))
                .ThenInclude(i => i.RawMaterial)
                    .ThenInclude(rm => rm.Unit)
            .Include(p => p.Items.Where(i => !i.DelFg))
                .ThenInclude(i => i.Receipts.Where(r => !r.DelFg))
                    .ThenInclude(r => r.ReceivedByNavigation)
            .FirstOrDefaultAsync(p => p.Id == rmPurchaseId && !p.DelFg);

        if (purchase == null) return null;

        // We select the first active item to display as summary context
        var item = purchase.Items.FirstOrDefault();
        if (item == null) return null;

        // Orders batches by receipt date newest first, breaking ties by creation time so that
        // same-day receipts show the latest entry first.
        var history = item.Receipts
            .OrderByDescending(r => r.ReceiptDate)
            .ThenByDescending(r => r.CreatedDate)
            .Select(r => new RmPurchaseReceiptBatchResponseModel
            {
                Id = r.Id,
                ReceivedQty = r.ReceivedQty,
                RemainingQtyAfter = r.RemainingQty,
                ReceiptDate = r.ReceiptDate,
                ReceivedByName = r.ReceivedByNavigation?.Name,
                Remark = r.Remark,
                CreatedDate = r.CreatedDate
            })
            .ToList();

        // Totals are recomputed from the loaded active receipts rather than read from a stored
        // field, so RemainingQty reflects the current history; for example, ordered 100 with
        // receipts of 60 and 30 gives 90 received and 10 remaining.
        var totalReceived = history.Sum(x => x.ReceivedQty);

        return new RmPurchaseReceiptSummaryResponseModel
        {
            RmPurchaseId = purchase.Id,
            PurchaseNo = purchase.PurchaseNo,
            SupplierName = purchase.Supplier?.Name ?? "-",
            Status = purchase.Status,
            
            PurchaseItemId = item.Id,
            RawMaterialId = item.RawMaterialId,
            RawMaterialCode = item.RawMaterial?.RmCode ?? "-",
            RawMaterialName = item.RawMaterial?.Name ?? "-",
            UnitName = item.RawMaterial?.Unit?.UnitName,
            
            OrderedQty = item.OrderedQty,
            TotalReceivedQty = totalReceived,
            RemainingQty = item.OrderedQty - totalReceived,
            
            History = history
        };
    }
}
