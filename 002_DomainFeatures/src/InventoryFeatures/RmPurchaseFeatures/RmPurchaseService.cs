/*
 * Creates, updates, soft-deletes and reads raw material purchase orders, each a header row with
 * item rows held through AppDbContext. Every write runs inside one database transaction: it
 * validates the item list, checks the supplier, writes the header and then its items, and commits,
 * while any exception rolls the transaction back and is rethrown. Item balances are derived in
 * SetItemValues and the header total in CalculateTotalAmount, both from the request items. Reads
 * recompute a payment status from the stored item balances and deposits, and purchase numbers come
 * from the serial tracker under the "PO" prefix.
 */
using Database.AppDbContextModels;
using Domain.Features.SerialTrackerFeatures;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;

namespace Domain.Features.InventoryFeatures.RmPurchaseFeatures;

public partial class RmPurchaseService : IRmPurchaseService
{
    private readonly AppDbContext _context;
    /// <summary>
    /// Supplies CurrentMyanmarDateTime, which every write uses for its created and modified stamps.
    /// </summary>
    private readonly IBaseService _baseService;
    private readonly ISerialTrackerService _serialTrackerService;
    /// <summary>
    /// Shared by create and update, which are the two places that reject a supplier whose IsActive
    /// is false.
    /// </summary>
    private const string InactiveSupplierMessage = "ဤပေးသွင်းသူကို ရပ်ဆိုင်းထားသဖြင့် ရွေးချယ်၍ မရပါ။";

    public RmPurchaseService(AppDbContext context, IBaseService baseService, ISerialTrackerService serialTrackerService)
    {
        _context = context;
        _baseService = baseService;
        _serialTrackerService = serialTrackerService;
    }

    public async Task<Result<RmPurchaseResponseModel>> CreateRmPurchaseAsync(RmPurchaseRequestModel request)
    {
        // Disposing this transaction without a commit rolls it back, so the early validation
        // returns leave nothing written.
        await using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {
            // Validation runs before any query, so a bad item list costs no database round trip.
            var validationError = ValidateItems(request);
            if (validationError != null)
                return Result<RmPurchaseResponseModel>.ValidationError(validationError);

            // A soft-deleted supplier counts as not found, the same as a missing one.
            var supplier = await _context.Suppliers.FirstOrDefaultAsync(s => s.Id == request.SupplierId && !s.DelFg);
            if (supplier is null)
                return Result<RmPurchaseResponseModel>.NotFoundError("Supplier is not found.");

            if (supplier.IsActive == false)
                return Result<RmPurchaseResponseModel>.ValidationError(InactiveSupplierMessage);

            // The lambda lets the tracker test whether a candidate code is already used as a
            // PurchaseNo on any purchase, deleted ones included.
            var purchaseNo = await _serialTrackerService.GenerateUniqueSerialCodeAsync(
                "PO",
                code => _context.RmPurchases.AnyAsync(x => x.PurchaseNo == code));

            // An empty or null code is refused before any row is added.
            if (string.IsNullOrEmpty(purchaseNo))
                return Result<RmPurchaseResponseModel>.BadRequestError("Invalid serial tracker code.");

            var now = _baseService.CurrentMyanmarDateTime;

            var purchase = new RmPurchase
            {
                SupplierId = request.SupplierId,
                PurchaseNo = purchaseNo,
                PurchaseDate = request.PurchaseDate,
                RequestedBy = request.RequestedBy,
                RequestingDepartment = request.RequestingDepartment,
                Reason = request.Reason,
                PaymentCurrency = request.PaymentCurrency,
                ExchangeRateId = request.ExchangeRateId,
                Status = string.IsNullOrWhiteSpace(request.Status) ? "ORDERED" : request.Status,
                Remark = request.Remark,
                TotalAmount = CalculateTotalAmount(request.Items),
                CreatedDate = now,
                DelFg = false
            };

            await _context.RmPurchases.AddAsync(purchase);
            // The header is saved first so that purchase.Id holds the database-generated key
            // before the item rows take it as their RmPurchaseId.
            await _context.SaveChangesAsync();

            await InsertItemsAsync(purchase.Id, request.Items, now);
            await _context.SaveChangesAsync();

            await transaction.CommitAsync();
            return Result<RmPurchaseResponseModel>.Success("Purchase Order is created successfully.");
        }
        catch (Exception)
        {
            await transaction.RollbackAsync();
            // The exception is rethrown after the rollback, so callers see the failure rather than
            // a Result.
            throw;
        }
    }

    public async Task<Result<RmPurchaseResponseModel>> UpdateRmPurchaseAsync(RmPurchaseRequestModel request)
    {
        await using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {
            var validationError = ValidateItems(request);
            if (validationError != null)
                return Result<RmPurchaseResponseModel>.ValidationError(validationError);

            var purchase = await _context.RmPurchases
                .FirstOrDefaultAsync(p => p.Id == request.Id && !p.DelFg);

            if (purchase is null)
                return Result<RmPurchaseResponseModel>.NotFoundError("Purchase Order is not found.");

            var supplier = await _context.Suppliers
                .FirstOrDefaultAsync(s => s.Id == request.SupplierId && !s.DelFg);

            if (supplier is null)
                return Result<RmPurchaseResponseModel>.NotFoundError("Supplier is not found.");

            // An inactive supplier is still accepted when the order already belongs to it, so
            // existing orders stay editable. It is refused only when the request switches the
            // order to that supplier.
            if (supplier.IsActive == false && purchase.SupplierId != request.SupplierId)
                return Result<RmPurchaseResponseModel>.ValidationError(InactiveSupplierMessage);

            var now = _baseService.CurrentMyanmarDateTime;

            purchase.SupplierId = request.SupplierId;
            purchase.PurchaseDate = request.PurchaseDate;
            purchase.RequestedBy = request.RequestedBy;
            purchase.RequestingDepartment = request.RequestingDepartment;
            purchase.Reason = request.Reason;
            purchase.PaymentCurrency = request.PaymentCurrency;
            purchase.ExchangeRateId = request.ExchangeRateId;
            // Unlike create, a blank status keeps the stored value instead of resetting it to
            // "ORDERED".
            purchase.Status = string.IsNullOrWhiteSpace(request.Status) ? purchase.Status : request.Status;
            purchase.Remark = request.Remark;
            // The total is rebuilt from the full request item list, so it matches the item rows
            // left after this update.
            purchase.TotalAmount = CalculateTotalAmount(request.Items);
            purchase.ModifiedDate = now;

            // Update marks the whole header as modified, so every field set above is written by
            // the next save.
            _context.RmPurchases.Update(purchase);

            // Item rows are kept and changed in place when the request carries their Id, so
            // receipts keyed on PurchaseItemId stay joined. Only rows that the request no longer
            // holds are hard-removed, and only request items without such a row are inserted.
            var oldItems = await _context.RmPurchaseItems
                .AsTracking()
                .Where(i => i.RmPurchaseId == purchase.Id)
                .ToListAsync();

            // A stored row is removed when no request item carries its Id. For example, with
            // stored rows 1, 2 and 3 and request Ids 2, 3 and 0, only row 1 is removed.
            _context.RmPurchaseItems.RemoveRange(oldItems.Where(o => request.Items.All(i => i.Id != o.Id)));
            // Removals are saved before inserting so the delete and the insert run as separate
            // saves. Both sit inside the same transaction, so a failure rolls back both.
            await _context.SaveChangesAsync();

            // Rows removed above are still in oldItems, but no request item matches them, so they
            // are skipped. The matching rows are tracked, so the values set here are written by
            // the save after the insert.
            foreach (var old in oldItems)
            {
                var item = request.Items.FirstOrDefault(i => i.Id == old.Id);
                if (item is null) continue;
                SetItemValues(old, item);
                old.ModifiedDate = now;
            }

            // Request items whose Id matches no stored row are inserted as new rows, which covers
            // an Id of 0. In the earlier example, the item with Id 0 becomes a new row.
            await InsertItemsAsync(purchase.Id, request.Items.Where(i => oldItems.All(o => o.Id != i.Id)).ToList(), now);
            await _context.SaveChangesAsync();

            await transaction.CommitAsync();
            return Result<RmPurchaseResponseModel>.Success("Purchase Order is updated successfully.");
        }
        catch (Exception)
        {
            await transaction.RollbackAsync();
            throw;
        }
    }

    public async Task<Result<RmPurchaseResponseModel>> DeleteRmPurchaseAsync(int id)
    {
        await using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {
            // An order that is already soft-deleted counts as not found, so deleting it twice
            // returns NotFound.
            var purchase = await _context.RmPurchases
                .FirstOrDefaultAsync(p => p.Id == id && !p.DelFg);

            if (purchase is null)
                return Result<RmPurchaseResponseModel>.NotFoundError("Purchase Order is not found.");

            var now = _baseService.CurrentMyanmarDateTime;

            purchase.DelFg = true;
            purchase.ModifiedDate = now;
            _context.RmPurchases.Update(purchase);

            // Only live items are marked, so rows that were soft-deleted earlier keep their older
            // ModifiedDate.
            var items = await _context.RmPurchaseItems
                .Where(i => i.RmPurchaseId == id && !i.DelFg)
                .ToListAsync();

            foreach (var item in items)
            {
                item.DelFg = true;
                item.ModifiedDate = now;
            }

            _context.RmPurchaseItems.UpdateRange(items);

            // Header and items are written in a single save and then committed together.
            await _context.SaveChangesAsync();
            await transaction.CommitAsync();

            return Result<RmPurchaseResponseModel>.Success("Purchase Order is deleted successfully.");
        }
        catch (Exception)
        {
            await transaction.RollbackAsync();
            throw;
        }
    }

    public async Task<Result<RmPurchaseResponseModel>> GetRmPurchaseByIdAsync(int id)
    {
        try
        {
            var header = await GetHeaderQuery(false)
                .FirstOrDefaultAsync(p => p.Id == id);

            if (header is null)
                return Result<RmPurchaseResponseModel>.NotFoundError("Purchase Order is not found.");

            // Items are loaded in a second query and attached to the header the first query
            // returned.
            header.Items = await GetItemQuery()
                .Where(i => i.RmPurchaseId == id)
                .ToListAsync();

            header.TotalItems = header.Items.Count;
            header.PaymentStatus = CalculatePaymentStatus(header.Items);

            var itemIds = header.Items.Select(i => i.Id).ToList();
            // When the order has no items, the check short-circuits to false without querying
            // receipts. Otherwise, any receipt that is not soft-deleted and references one of the
            // order's items sets the flag.
            header.HasReceipts = itemIds.Count > 0 &&
                await _context.RmPurchaseReceipts.AnyAsync(r => itemIds.Contains(r.PurchaseItemId) && !r.DelFg);

            return Result<RmPurchaseResponseModel>.Success(header, "Success");
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<PagingResponse<RmPurchaseResponseModel>>> GetPagination(RmPurchaseListRequestModel request)
    {
        try
        {
            var query = GetHeaderQuery(request.IncludeDeleted);
            var searchFields = new List<string> { nameof(RmPurchaseResponseModel.PurchaseNo), nameof(RmPurchaseResponseModel.SupplierName) };

            // Searching and sorting run on the header query before paging, and searching looks
            // only at the purchase number and supplier name.
            query = query.Search(request.PageSetting, searchFields);
            query = query.Sort(request.PageSetting);

            var response = query.ToPageResponse(request.PageSetting);

            if (response.IsSuccess && response.Data != null)
            {
                // Item summaries are fetched only for the headers on the returned page, grouped
                // per order in one query.
                var ids = response.Data.DataList.Select(x => x.Id).ToList();
                var items = await _context.RmPurchaseItems
                    .Where(i => ids.Contains(i.RmPurchaseId) && !i.DelFg)
                    .GroupBy(i => i.RmPurchaseId)
                    .Select(g => new
                    {
                        RmPurchaseId = g.Key,
                        Count = g.Count(),
                        TotalDeposit = g.Sum(x => x.DepositPaid),
                        TotalDue = (decimal?)g.Sum(x => x.BalanceDue)
                    })
                    .ToListAsync();

                foreach (var header in response.Data.DataList)
                {
                    var itemSummary = items.FirstOrDefault(x => x.RmPurchaseId == header.Id);
                    // An order with no live items has no summary, so it gets zero items and both
                    // sums fall back to 0, which gives "UNPAID".
                    header.TotalItems = itemSummary?.Count ?? 0;
                    header.PaymentStatus = CalculatePaymentStatus(itemSummary?.TotalDue ?? 0, itemSummary?.TotalDeposit ?? 0);
                }
            }

            return response;
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Only adds the entities to the context, so the caller must save them. Ids and the purchase
    /// total are not set here.
    /// </summary>
    private async Task InsertItemsAsync(int rmPurchaseId, List<RmPurchaseItemRequestModel> items, DateTime now)
    {
        var entities = items.Select(item =>
        {
            var entity = new RmPurchaseItem
            {
                RmPurchaseId = rmPurchaseId,
                CreatedDate = now,
                DelFg = false
            };
            SetItemValues(entity, item);
            return entity;
        }).ToList();

        await _context.RmPurchaseItems.AddRangeAsync(entities);
    }

    private static void SetItemValues(RmPurchaseItem entity, RmPurchaseItemRequestModel item)
    {
        // Example: OrderedQty 10, UnitPrice 5, Discount 5 and DepositPaid 50 give 50 − 5 − 50 =
        // −5, so the stored balance is clamped to 0.
        var balance = item.OrderedQty * item.UnitPrice - item.Discount - item.DepositPaid;

        entity.RawMaterialId = item.RawMaterialId;
        entity.RequestedQty = item.RequestedQty;
        entity.OrderedQty = item.OrderedQty;
        entity.UnitPrice = item.UnitPrice;
        entity.Discount = item.Discount;
        entity.DepositPaid = item.DepositPaid;
        entity.BalanceDue = balance < 0 ? 0 : balance;
        entity.ExpectedArrivalDate = item.ExpectedArrivalDate;
        entity.Remark = item.Remark;
    }

    /// <summary>
    /// The deposit is left out, so the total is the discounted order value. Example: 10 × 5 − 5 =
    /// 45.
    /// </summary>
    private static decimal CalculateTotalAmount(List<RmPurchaseItemRequestModel> items)
    {
        return items.Sum(item => item.OrderedQty * item.UnitPrice - item.Discount);
    }

    private static string CalculatePaymentStatus(List<RmPurchaseItemResponseModel> items)
    {
        var totalBalanceDue = items.Sum(x => x.BalanceDue);
        var totalDeposit = items.Sum(x => x.DepositPaid);
        return CalculatePaymentStatus(totalBalanceDue, totalDeposit);
    }

    /// <summary>
    /// Example: a balance of 0 with a deposit of 50 gives "PAID", and a balance of 20 with a
    /// deposit of 50 gives "PARTIALLY_PAID". With no deposit the result is "UNPAID", even when the
    /// balance is 0.
    /// </summary>
    private static string CalculatePaymentStatus(decimal totalBalanceDue, decimal totalDeposit)
    {
        if (totalBalanceDue <= 0 && totalDeposit > 0)
            return "PAID";
        if (totalDeposit > 0)
            return "PARTIALLY_PAID";
        return "UNPAID";
    }

    private static string? ValidateItems(RmPurchaseRequestModel request)
    {
        // A null or empty item list fails first, so the duplicate check below never sees null.
        if (request.Items == null || request.Items.Count == 0)
            return "အနည်းဆုံး ကုန်ကြမ်းတစ်မျိုး ထည့်သွင်းရန် လိုအပ်ပါသည်။";

        // Two items with the same RawMaterialId fail the request, so each raw material appears at
        // most once per order.
        if (request.Items.GroupBy(x => x.RawMaterialId).Any(g => g.Count() > 1))
            return "ကုန်ကြမ်းတစ်မျိုးချင်းစီကို တစ်ကြိမ်သာ ထည့်သွင်းနိုင်ပါသည်။";

        return null;
    }
}
