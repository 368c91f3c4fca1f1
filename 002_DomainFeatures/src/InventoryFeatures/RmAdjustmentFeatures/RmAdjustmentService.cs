/*
 * Records damaged quantities found on raw material purchase receipts, the replacement deliveries
 * later received against them, and the matching stock ledger movements. Create and update validate
 * the request, save the adjustment and then post a negative DAMAGE movement for the receipt's raw
 * material, all in one database transaction. A replacement adds a positive REPLACEMENT movement
 * and recomputes the adjustment's replaced total and status. Deletion soft-deletes the adjustment
 * and its live replacements, then removes their ledger movements. Status is not copied from the
 * request: each write path computes it through DeriveStatus.
 */
using Database.AppDbContextModels;
using Domain.Features.InventoryFeatures.RmStockBalanceFeatures;
using Domain.Features.SerialTrackerFeatures;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;

namespace Domain.Features.InventoryFeatures.RmAdjustmentFeatures;

public partial class RmAdjustmentService : IRmAdjustmentService
{
    /// <summary>
    /// Substituted into the not-found and success messages through the Format extension.
    /// </summary>
    private const string EntityName = "Raw Material Adjustment";

    private readonly AppDbContext _context;
    private readonly IBaseService _baseService;
    private readonly ISerialTrackerService _serialTrackerService;
    /// <summary>
    /// Posts and removes ledger movements, keyed by movement type, source table name and source row
    /// id.
    /// </summary>
    private readonly IRmStockLedgerService _rmStockLedgerService;

    public RmAdjustmentService(AppDbContext context, IBaseService baseService, ISerialTrackerService serialTrackerService, IRmStockLedgerService rmStockLedgerService)
    {
        _context = context;
        _baseService = baseService;
        _serialTrackerService = serialTrackerService;
        _rmStockLedgerService = rmStockLedgerService;
    }

    /// <summary>
    /// Gets the raw material adjustments list with optional search filtering.
    /// Search applies to adjustment no, raw material code/name, category, supplier, or purchase reference.
    /// </summary>
    public async Task<Result<List<RmAdjustmentResponseModel>>> GetListAsync(string? searchTerm)
    {
        var query = GetQuery(includeDeleted: false);

        // A null, empty or whitespace-only term returns the unfiltered list; otherwise the trimmed
        // term is matched as a substring of any listed column.
        if (!string.IsNullOrWhiteSpace(searchTerm))
        {
            var normalized = searchTerm.Trim();

            // The nullable columns are null-checked before Contains, so rows without a category,
            // supplier or purchase reference are tested only on the other columns.
            query = query.Where(x => x.AdjustmentNo.Contains(normalized)
                || x.RawMaterialCode.Contains(normalized)
                || x.RawMaterialName.Contains(normalized)
                || (x.CategoryName != null && x.CategoryName.Contains(normalized))
                || (x.SupplierName != null && x.SupplierName.Contains(normalized))
                || (x.PurchaseNo != null && x.PurchaseNo.Contains(normalized)));
        }

        var result = await query.ToListAsync();
        return Result<List<RmAdjustmentResponseModel>>.Success(result, "Success");
    }

    /// <summary>
    /// The result is wrapped with Task.FromResult, so the whole Search, Sort and ToPageResponse
    /// chain runs before this method returns.
    /// </summary>
    public Task<Result<PagingResponse<RmAdjustmentResponseModel>>> GetPagination(RmAdjustmentListRequestModel request)
    {
        var query = GetQuery(request.IncludeDeleted);

        // Property names passed to the Search extension. Unlike GetListAsync, Status is searchable
        // here.
        var searchProperties = new List<string>
        {
            "AdjustmentNo",
            "RawMaterialCode",
            "RawMaterialName",
            "CategoryName",
            "SupplierName",
            "PurchaseNo",
            "Status"
        };

        return Task.FromResult(query
            .Search(request.PageSetting, searchProperties)
            .Sort(request.PageSetting)
            .ToPageResponse(request.PageSetting));
    }

    public async Task<Result<RmAdjustmentResponseModel>> GetByIdAsync(int id)
    {
        // Deleted rows are loaded and then rejected on DelFg, so a soft-deleted id gets the same
        // not-found result as an id that does not exist.
        var response = await GetQuery(includeDeleted: true)
            .FirstOrDefaultAsync(x => x.Id == id);

        if (response is null || response.DelFg)
            return Result<RmAdjustmentResponseModel>.NotFoundError("{0} is not found.".Format(EntityName));

        return Result<RmAdjustmentResponseModel>.Success(response, "Success");
    }

    /// <summary>
    /// Builds the receipt picker for the adjustment form, newest first by modified date or, when
    /// that is null, by created date. AlreadyAdjustedQty is a correlated sum over live adjustments.
    /// The nullable cast and the ?? 0m make a receipt with no adjustments report 0 instead of a
    /// null sum. The caller can compare that figure with ReceivedQty to see how much of the receipt
    /// is still open for damage.
    /// </summary>
    public async Task<Result<List<RmPurchaseReceiptLookupResponseModel>>> GetPurchaseReceiptLookupAsync()
    {
        // Inner joins drop any receipt whose item, material, order or supplier row is missing;
        // the unit is optional. The DelFg filter below also drops any receipt where one of those
        // rows is deleted.
        var receipts = await _context.RmPurchaseReceipts
            .Where(x => x.Id > 0)
            .Join(_context.RmPurchaseItems, receipt => receipt.PurchaseItemId, item => item.Id, (receipt, item) => new { receipt, item })
            .Join(_context.RawMaterials, rr => rr.item.RawMaterialId, rm => rm.Id, (rr, rm) => new { rr.receipt, rr.item, rm })
            .Join(_context.RmPurchases, x => x.item.RmPurchaseId, po => po.Id, (x, po) => new { x.receipt, x.item, x.rm, po })
            .Join(_context.Suppliers, x => x.po.SupplierId, s => s.Id, (x, s) => new { x.receipt, x.item, x.rm, x.po, sp = s })
            .GroupJoin(_context.ProductUnits, x => x.rm.UnitId, u => (int?)u.Id, (x, u) => new { x, u })
            .SelectMany(g => g.u.DefaultIfEmpty(), (g, u) => new { g.x.receipt, g.x.item, g.x.rm, g.x.po, g.x.sp, u })
            .Where(x => x.receipt.DelFg == false && x.item.DelFg == false && x.rm.DelFg == false && x.po.DelFg == false && x.sp.DelFg == false)
            .OrderByDescending(x => x.receipt.ModifiedDate ?? x.receipt.CreatedDate)
            .Select(x => new RmPurchaseReceiptLookupResponseModel
            {
                Id = x.receipt.Id,
                PurchaseItemId = x.item.Id,
                RawMaterialId = x.item.RawMaterialId,
                RawMaterialCode = x.rm.RmCode,
                RawMaterialName = x.rm.Name,
                UnitName = x.u == null ? null : x.u.UnitName,
                PurchaseNo = x.po.PurchaseNo,
                SupplierName = x.sp.Name,
                ReceivedQty = x.receipt.ReceivedQty,
                ReceiptDate = x.receipt.ReceiptDate,
                // Damage already booked against this receipt by live adjustments.
                AlreadyAdjustedQty = _context.RmAdjustments
                    .Where(a => a.PurchaseReceiptId == x.receipt.Id && !a.DelFg)
                    .Sum(a => (decimal?)a.DamagedQty) ?? 0m
            })
            .ToListAsync();

        return Result<List<RmPurchaseReceiptLookupResponseModel>>.Success(receipts, "Success");
    }

    public async Task<Result<RmAdjustmentResponseModel>> CreateAsync(RmAdjustmentRequestModel request)
    {
        // The transaction covers the adjustment insert and the ledger posting. A failed posting or
        // any exception therefore undoes the saved row too. Early validation returns leave without
        // committing, and the using declaration disposes the uncommitted transaction.
        using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {
            var validationError = await ValidateRequestAsync(request);
            if (validationError is not null)
                return Result<RmAdjustmentResponseModel>.ValidationError(validationError);

            // Passes "ADJ" and a predicate that reports whether a candidate code is already used
            // as an AdjustmentNo.
            var adjustmentNo = await _serialTrackerService.GenerateUniqueSerialCodeAsync(
                "ADJ",
                code => _context.RmAdjustments.AnyAsync(x => x.AdjustmentNo == code));

            // A blank code from the tracker stops the create before anything is written.
            if (string.IsNullOrWhiteSpace(adjustmentNo))
                return Result<RmAdjustmentResponseModel>.BadRequestError("Invalid serial tracker code.");

            var now = _baseService.CurrentMyanmarDateTime;
            // ActualGoodQty is received minus damaged: 100 received and 8 damaged gives 92.
            // Validation has already made sure damaged never exceeds received. A default
            // AdjustmentDate falls back to today from the base service clock, and a CreatedBy of 0
            // is stored as null. With nothing replaced yet and shippedBack false, the status is
            // COMPLETED when QtyToExchange is 0 and PENDING otherwise.
            var entity = new RmAdjustment
            {
                AdjustmentNo = adjustmentNo,
                AdjustmentDate = request.AdjustmentDate == default
                    ? DateOnly.FromDateTime(now)
                    : request.AdjustmentDate,
                PurchaseReceiptId = request.PurchaseReceiptId,
                ReceivedQty = request.ReceivedQty,
                DamagedQty = request.DamagedQty,
                ActualGoodQty = request.ReceivedQty - request.DamagedQty,
                QtyToExchange = request.QtyToExchange,
                QtyReplaced = 0,
                ExpectedReplacementDate = request.ExpectedReplacementDate,
                Reason = request.Reason,
                Remark = request.Remark,
                Status = DeriveStatus(0, request.QtyToExchange, false),
                CreatedDate = now,
                CreatedBy = request.CreatedBy == 0 ? null : request.CreatedBy,
                DelFg = false
            };

            await _context.RmAdjustments.AddAsync(entity);
            // Saved before posting, so entity.Id is assigned and can serve as the ledger source
            // id.
            await _context.SaveChangesAsync();

            var movement = await PostDamageMovementAsync(entity);
            if (!movement.IsSuccess)
            {
                await transaction.RollbackAsync();
                return Result<RmAdjustmentResponseModel>.ValidationError(movement.Message);
            }

            await transaction.CommitAsync();

            // The response is re-read through GetQuery after commit, so it carries the projected
            // fields rather than the raw entity.
            var response = await GetQuery(includeDeleted: true).FirstAsync(x => x.Id == entity.Id);
            return Result<RmAdjustmentResponseModel>.Success(response, "{0} is created successfully.".Format(EntityName));
        }
        catch (Exception)
        {
            await transaction.RollbackAsync();
            throw;
        }
    }

    public async Task<Result<RmAdjustmentResponseModel>> UpdateAsync(RmAdjustmentRequestModel request)
    {
        using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {
            // Only live adjustments can be edited. A soft-deleted id returns not found before any
            // validation runs.
            var entity = await _context.RmAdjustments
                .FirstOrDefaultAsync(x => x.Id == request.Id && !x.DelFg);

            if (entity is null)
                return Result<RmAdjustmentResponseModel>.NotFoundError("{0} is not found.".Format(EntityName));

            var validationError = await ValidateRequestAsync(request);
            if (validationError is not null)
                return Result<RmAdjustmentResponseModel>.ValidationError(validationError);

            // The exchange quantity cannot drop below what has already arrived. With 5 replaced,
            // lowering QtyToExchange to 3 is rejected.
            if (request.QtyToExchange < entity.QtyReplaced)
                return Result<RmAdjustmentResponseModel>.ValidationError(
                    "လဲလှယ်ရန် ပမာဏ သည် ပြန်လည် ရရှိပြီး ပမာဏ (" + entity.QtyReplaced.ToString("N0") +
                    ") ထက် နည်း၍ မရပါ။");

            var now = _baseService.CurrentMyanmarDateTime;
            entity.PurchaseReceiptId = request.PurchaseReceiptId;
            // Unlike create, a default date here keeps the stored date instead of switching to
            // today.
            entity.AdjustmentDate = request.AdjustmentDate == default
                ? entity.AdjustmentDate
                : request.AdjustmentDate;
            entity.ReceivedQty = request.ReceivedQty;
            entity.DamagedQty = request.DamagedQty;
            entity.ActualGoodQty = request.ReceivedQty - request.DamagedQty;
            entity.QtyToExchange = request.QtyToExchange;
            entity.ExpectedReplacementDate = request.ExpectedReplacementDate;
            entity.Reason = request.Reason;
            entity.Remark = request.Remark;
            // RETURNED is sticky: shippedBack stays true once it is stored or when the request
            // asks for it. DeriveStatus still yields COMPLETED once QtyReplaced reaches
            // QtyToExchange, for example 5 of 5. A stored COMPLETED falls back to PENDING if
            // QtyToExchange is raised above QtyReplaced and RETURNED is not involved.
            var shippedBack = entity.Status == "RETURNED" || request.Status == "RETURNED";
            entity.Status = DeriveStatus(entity.QtyReplaced, entity.QtyToExchange, shippedBack);
            entity.ModifiedDate = now;
            entity.ModifiedBy = request.ModifiedBy;

            _context.RmAdjustments.Update(entity);
            await _context.SaveChangesAsync();

            // Posted with the same source table and id as at creation, now carrying the edited
            // damaged quantity, adjustment date and the raw material of the possibly changed
            // receipt. The createdBy passed is still the original creator.
            var movement = await PostDamageMovementAsync(entity);
            if (!movement.IsSuccess)
            {
                await transaction.RollbackAsync();
                return Result<RmAdjustmentResponseModel>.ValidationError(movement.Message);
            }

            await transaction.CommitAsync();

            var response = await GetQuery(includeDeleted: true).FirstAsync(x => x.Id == entity.Id);
            return Result<RmAdjustmentResponseModel>.Success(response, "{0} is updated successfully.".Format(EntityName));
        }
        catch (Exception)
        {
            await transaction.RollbackAsync();
            throw;
        }
    }

    public async Task<Result<bool>> DeleteAsync(int id)
    {
        using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {
            // Only a live adjustment can be deleted. Deleting it twice returns not found the
            // second time.
            var entity = await _context.RmAdjustments
                .FirstOrDefaultAsync(x => x.Id == id && !x.DelFg);

            if (entity is null)
                return Result<bool>.NotFoundError("{0} is not found.".Format(EntityName));

            var now = _baseService.CurrentMyanmarDateTime;
            entity.DelFg = true;
            entity.ModifiedDate = now;
            _context.RmAdjustments.Update(entity);

            // The live replacements are flagged in the same save as the adjustment. The list is
            // kept so that each one's REPLACEMENT movement can be removed afterwards by its own
            // id.
            var replacements = await _context.RmAdjustmentReplacements
                .Where(x => x.RmAdjustmentId == id && !x.DelFg)
                .ToListAsync();
            foreach (var replacement in replacements)
                replacement.DelFg = true;
            _context.RmAdjustmentReplacements.UpdateRange(replacements);

            await _context.SaveChangesAsync();

            // Ledger removals run after SaveChangesAsync but before commit, so an exception from
            // them also rolls back the soft deletes.
            await _rmStockLedgerService.RemoveMovementAsync("DAMAGE", "rm_adjustment", entity.Id);
            foreach (var replacement in replacements)
                await _rmStockLedgerService.RemoveMovementAsync("REPLACEMENT", "rm_adjustment_replacement", replacement.Id);

            await transaction.CommitAsync();
            return Result<bool>.Success(true, "{0} is deleted successfully.".Format(EntityName));
        }
        catch (Exception)
        {
            await transaction.RollbackAsync();
            throw;
        }
    }

    public async Task<Result<RmAdjustmentResponseModel>> CreateReplacementAsync(RmAdjustmentReplacementRequestModel request)
    {
        using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {
            var adjustment = await _context.RmAdjustments
                .FirstOrDefaultAsync(x => x.Id == request.RmAdjustmentId && !x.DelFg);

            if (adjustment is null)
                return Result<RmAdjustmentResponseModel>.NotFoundError("{0} is not found.".Format(EntityName));

            // Zero and negative quantities are refused before any totals are read.
            if (request.ReplacedQty <= 0)
                return Result<RmAdjustmentResponseModel>.ValidationError("ပြန်လည် ရရှိသည့် ပမာဏ ထည့်သွင်းရန် လိုအပ်ပါသည်။");

            // The remaining quantity is summed from live replacement rows rather than read from
            // QtyReplaced. With 10 to exchange and 6 already replaced, 4 remain: a request for 5
            // is rejected and a request for 4 is allowed.
            var alreadyReplaced = await SumReplacedQtyAsync(adjustment.Id);
            var remaining = adjustment.QtyToExchange - alreadyReplaced;
            if (remaining <= 0)
                return Result<RmAdjustmentResponseModel>.ValidationError("လဲလှယ်ရန် ကျန်ရှိ ပမာဏ မရှိတော့ပါ။");
            if (request.ReplacedQty > remaining)
                return Result<RmAdjustmentResponseModel>.ValidationError(
                    "ပြန်လည် ရရှိသည့် ပမာဏ သည် ကျန်ရှိ ပမာဏ (" + remaining.ToString("N0") + ") ထက် မကျော်လွန်ရပါ။");

            // The staff check runs only when ReceivedBy is supplied; a null receiver is stored as
            // is.
            if (request.ReceivedBy.HasValue &&
                !await _context.Staff.AnyAsync(x => x.Id == request.ReceivedBy.Value && !x.DelFg))
                return Result<RmAdjustmentResponseModel>.NotFoundError("{0} is not found.".Format("Received By Staff"));

            var now = _baseService.CurrentMyanmarDateTime;
            var replacement = new RmAdjustmentReplacement
            {
                RmAdjustmentId = adjustment.Id,
                ReplacementDate = request.ReplacementDate == default
                    ? DateOnly.FromDateTime(now)
                    : request.ReplacementDate,
                ReplacedQty = request.ReplacedQty,
                ReceivedBy = request.ReceivedBy,
                Remark = request.Remark,
                CreatedDate = now,
                CreatedBy = request.CreatedBy == 0 ? null : request.CreatedBy,
                DelFg = false
            };

            await _context.RmAdjustmentReplacements.AddAsync(replacement);
            // Saved first so the new row is assigned an Id for the ledger and is included in the
            // sum that follows.
            await _context.SaveChangesAsync();

            // Recomputed from the rows after the insert, so QtyReplaced matches the stored
            // replacements. An existing RETURNED status is kept until the total reaches
            // QtyToExchange, and then the status becomes COMPLETED.
            var totalReplaced = await SumReplacedQtyAsync(adjustment.Id);
            adjustment.QtyReplaced = totalReplaced;
            adjustment.Status = DeriveStatus(totalReplaced, adjustment.QtyToExchange, adjustment.Status == "RETURNED");
            adjustment.ModifiedDate = now;
            _context.RmAdjustments.Update(adjustment);
            await _context.SaveChangesAsync();

            // Resolved after both saves. A result of 0 means the receipt or its item row was not
            // found, and the explicit rollback then undoes the replacement row and the QtyReplaced
            // change.
            var rawMaterialId = await ResolveRawMaterialIdAsync(adjustment.PurchaseReceiptId);
            if (rawMaterialId <= 0)
            {
                await transaction.RollbackAsync();
                return Result<RmAdjustmentResponseModel>.NotFoundError("{0} is not found.".Format("Raw Material"));
            }

            // The replacement adds stock: a ReplacedQty of 4 posts +4 at the replacement date,
            // under the replacement row's own id.
            var movement = await _rmStockLedgerService.PostMovementAsync(
                rawMaterialId,
                movementType: "REPLACEMENT",
                sourceTable: "rm_adjustment_replacement",
                sourceId: replacement.Id,
                qtyChange: replacement.ReplacedQty,
                movementDate: replacement.ReplacementDate,
                createdBy: replacement.CreatedBy,
                remark: replacement.Remark);

            if (!movement.IsSuccess)
            {
                await transaction.RollbackAsync();
                return Result<RmAdjustmentResponseModel>.ValidationError(movement.Message);
            }

            await transaction.CommitAsync();

            var response = await GetQuery(includeDeleted: true).FirstAsync(x => x.Id == adjustment.Id);
            return Result<RmAdjustmentResponseModel>.Success(response, "{0} is created successfully.".Format("Replacement Delivery"));
        }
        catch (Exception)
        {
            await transaction.RollbackAsync();
            throw;
        }
    }

    public async Task<Result<List<RmAdjustmentReplacementResponseModel>>> GetReplacementsAsync(int rmAdjustmentId)
    {
        // The adjustment itself is not checked; only live replacement rows for the id are
        // returned. They are ordered by newest replacement date, with ties broken by creation
        // time. The staff code and name are null when there is no received-by navigation.
        var response = await _context.RmAdjustmentReplacements
            .Where(x => x.RmAdjustmentId == rmAdjustmentId && !x.DelFg)
            .OrderByDescending(x => x.ReplacementDate)
            .ThenByDescending(x => x.CreatedDate)
            .Select(x => new RmAdjustmentReplacementResponseModel
            {
                Id = x.Id,
                RmAdjustmentId = x.RmAdjustmentId,
                ReplacementDate = x.ReplacementDate,
                ReplacedQty = x.ReplacedQty,
                ReceivedBy = x.ReceivedBy,
                ReceivedByStaffCode = x.ReceivedByNavigation == null ? null : x.ReceivedByNavigation.StaffCode,
                ReceivedByStaffName = x.ReceivedByNavigation == null ? null : x.ReceivedByNavigation.Name,
                Remark = x.Remark,
                CreatedDate = x.CreatedDate
            })
            .ToListAsync();

        return Result<List<RmAdjustmentReplacementResponseModel>>.Success(response, "Success");
    }

    /// <summary>
    /// Sum of the replacement delivery entries recorded against an adjustment.
    /// </summary>
    private Task<decimal> SumReplacedQtyAsync(int rmAdjustmentId)
    {
        // Used both to check the remaining quantity before an insert and to refresh QtyReplaced
        // after it.
        return _context.RmAdjustmentReplacements
            .Where(x => x.RmAdjustmentId == rmAdjustmentId && !x.DelFg)
            .SumAsync(x => x.ReplacedQty);
    }

    /// <summary>
    /// COMPLETED when nothing is to be exchanged or the agreed exchange quantity has been returned;
    /// otherwise RETURNED when the damaged goods have been shipped back, else PENDING.
    /// </summary>
    private static string DeriveStatus(decimal qtyReplaced, decimal qtyToExchange, bool shippedBack)
    {
        // No agreed exchange (0 or less) finishes the adjustment at once. Examples: (3, 5, true)
        // gives RETURNED, (3, 5, false) gives PENDING, and (5, 5, either) gives COMPLETED.
        if (qtyToExchange <= 0 || qtyReplaced >= qtyToExchange)
            return "COMPLETED";
        if (!shippedBack)
            return "PENDING";
        return "RETURNED";
    }

    /// <summary>
    /// Resolves the raw material behind the damaged receipt, so the damage movement can be posted against it.
    /// </summary>
    private async Task<int> ResolveRawMaterialIdAsync(int purchaseReceiptId)
    {
        // Inner join from receipt to purchase item. FirstOrDefaultAsync over an int yields 0 when
        // either row is missing, and callers treat that 0 as not found. Deleted flags are not
        // checked here.
        return await _context.RmPurchaseReceipts
            .Where(x => x.Id == purchaseReceiptId)
            .Join(_context.RmPurchaseItems, receipt => receipt.PurchaseItemId, item => item.Id, (receipt, item) => item.RawMaterialId)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// The damaged quantity is written off at the adjustment's own date (the goods were graded bad that day),
    /// regardless of when the receipt physically arrived.
    /// </summary>
    private async Task<Result<decimal>> PostDamageMovementAsync(RmAdjustment entity)
    {
        // A 0 id from the resolver becomes a not-found result, which CreateAsync and UpdateAsync
        // turn into a rollback.
        var rawMaterialId = await ResolveRawMaterialIdAsync(entity.PurchaseReceiptId);
        if (rawMaterialId <= 0)
            return Result<decimal>.NotFoundError("{0} is not found.".Format("Raw Material"));

        // Damage is posted as a negative change, so 8 damaged posts -8. A DamagedQty of 0 is still
        // passed to the ledger service as a 0 change.
        return await _rmStockLedgerService.PostMovementAsync(
            rawMaterialId,
            movementType: "DAMAGE",
            sourceTable: "rm_adjustment",
            sourceId: entity.Id,
            qtyChange: -entity.DamagedQty,
            movementDate: entity.AdjustmentDate,
            createdBy: entity.CreatedBy,
            remark: entity.Reason);
    }

    /// <summary>
    /// Returns the first failing rule's message, or null when the request passes. The checks run in
    /// this order: a receipt is chosen; the receipt exists and is live; the quantities are
    /// non-negative; damaged does not exceed received; the exchange quantity does not exceed
    /// damaged; and finally the damage cap across the whole receipt.
    /// </summary>
    private async Task<string?> ValidateRequestAsync(RmAdjustmentRequestModel request)
    {
        if (request.PurchaseReceiptId <= 0)
            return "ပစ္စည်း လက်ခံမှု ရွေးချယ်ရန် လိုအပ်ပါသည်။";

        var receipt = await _context.RmPurchaseReceipts
            .Where(x => x.Id == request.PurchaseReceiptId && !x.DelFg)
            .Select(x => new { x.ReceivedQty })
            .FirstOrDefaultAsync();

        if (receipt is null)
            return "{0} is not found.".Format("Purchase Receipt");

        if (request.ReceivedQty < 0)
            return "လက်ခံ ရယူသည့် ပမာဏ သည် ၀ ထက် နည်း၍ မရပါ။";
        if (request.DamagedQty < 0)
            return "အပျက်အစီး ပမာဏ သည် ၀ ထက် နည်း၍ မရပါ။";
        if (request.DamagedQty > request.ReceivedQty)
            return "အပျက်အစီး ပမာဏ သည် လက်ခံ ရယူသည့် ပမာဏ ထက် မကျော်လွန်ရပါ။";
        if (request.QtyToExchange < 0)
            return "လဲလှယ်ရန် ပမာဏ သည် ၀ ထက် နည်း၍ မရပါ။";
        if (request.QtyToExchange > request.DamagedQty)
            return "လဲလှယ်ရန် ပမာဏ သည် အပျက်အစီး ပမာဏ ထက် မကျော်လွန်ရပါ။";

        // Sums damage from the other live adjustments on the same receipt. The x.Id != request.Id
        // filter keeps an update from counting its own old damaged quantity a second time.
        var allocatedDamaged = await _context.RmAdjustments
            .Where(x => x.PurchaseReceiptId == request.PurchaseReceiptId
                && !x.DelFg
                && x.Id != request.Id)
            .SumAsync(x => (decimal?)x.DamagedQty) ?? 0m;

        // The cap uses the receipt's stored ReceivedQty, not request.ReceivedQty. For a receipt of
        // 100 with 70 already damaged elsewhere, up to 30 is allowed; a request for 40 fails and
        // the message reports 30 remaining. The remaining figure is clamped to 0 when existing
        // data already exceeds the receipt.
        if (allocatedDamaged + request.DamagedQty > receipt.ReceivedQty)
        {
            var remaining = receipt.ReceivedQty - allocatedDamaged;
            if (remaining < 0)
                remaining = 0;
            return "ဤလက်ခံမှုအတွက် အပျက်အစီး ပမာဏ စုစုပေါင်း သည် လက်ခံ ရယူသည့် ပမာဏ (" + receipt.ReceivedQty.ToString("N0") +
                   ") ထက် မကျော်လွန်ရပါ။ ကျန်ရှိ - " + remaining.ToString("N0");
        }

        return null;
    }
}
