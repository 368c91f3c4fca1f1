/*
 * Records raw material withdrawals and keeps the raw material stock ledger in step with them.
 * Create, update and delete each run in one database transaction. The RmWithdrawal row is saved
 * first so that it has an Id, then a ledger movement keyed by that Id is posted or removed. The
 * transaction is committed only when both steps succeed. Reads go through GetQuery, which yields
 * response models for listing, paging and lookup, while current stock is read directly from
 * RmStockBalances.
 */
using Database.AppDbContextModels;
using Domain.Features.InventoryFeatures.RmStockBalanceFeatures;
using Domain.Features.SerialTrackerFeatures;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;

namespace Domain.Features.InventoryFeatures.RawMaterialIssueFeatures;

public partial class RawMaterialIssueService : IRawMaterialIssueService
{
    /// <summary>
    /// Used by every method, and each write opens its transaction on this context's database.
    /// </summary>
    private readonly AppDbContext _context;
    private readonly IBaseService _baseService;
    /// <summary>
    /// Issues the IssueNo for new withdrawals.
    /// </summary>
    private readonly ISerialTrackerService _serialTrackerService;
    /// <summary>
    /// Posts and removes the stock movement that belongs to each withdrawal.
    /// </summary>
    private readonly IRmStockLedgerService _rmStockLedgerService;

    public RawMaterialIssueService(
        AppDbContext context,
        IBaseService baseService,
        ISerialTrackerService serialTrackerService,
        IRmStockLedgerService rmStockLedgerService)
    {
        _context = context;
        _baseService = baseService;
        _serialTrackerService = serialTrackerService;
        _rmStockLedgerService = rmStockLedgerService;
    }

    public async Task<Result<List<RawMaterialIssueResponseModel>>> GetListAsync(string? searchTerm)
    {
        // This unpaged list always uses GetQuery(false), while GetPagination passes the caller's
        // IncludeDeleted.
        var query = GetQuery(false);

        if (!string.IsNullOrWhiteSpace(searchTerm))
        {
            // Trimmed once, so " RM01 " searches for RM01. Nullable columns are null-checked
            // before Contains. Category name is not searched here, although the paged search
            // includes it.
            var keyword = searchTerm.Trim();
            query = query.Where(x =>
                x.IssueNo.Contains(keyword) ||
                x.RawMaterialCode.Contains(keyword) ||
                x.RawMaterialName.Contains(keyword) ||
                (x.ProductCode != null && x.ProductCode.Contains(keyword)) ||
                (x.ProductionProductName != null && x.ProductionProductName.Contains(keyword)) ||
                (x.RequestedByStaffName != null && x.RequestedByStaffName.Contains(keyword)) ||
                (x.IssuedByStaffName != null && x.IssuedByStaffName.Contains(keyword)));
        }

        // The full filtered list is loaded, with no paging.
        return Result<List<RawMaterialIssueResponseModel>>.Success(await query.ToListAsync(), "Success");
    }

    public Task<Result<PagingResponse<RawMaterialIssueResponseModel>>> GetPagination(RawMaterialIssueListRequestModel request)
    {
        var query = GetQuery(request.IncludeDeleted);
        // These are the columns given to the Search extension for PageSetting's keyword. Using
        // nameof means a renamed response property keeps this list compiling.
        var searchingColumns = new List<string>
        {
            nameof(RawMaterialIssueResponseModel.IssueNo),
            nameof(RawMaterialIssueResponseModel.RawMaterialCode),
            nameof(RawMaterialIssueResponseModel.RawMaterialName),
            nameof(RawMaterialIssueResponseModel.RawMaterialCategoryName),
            nameof(RawMaterialIssueResponseModel.ProductCode),
            nameof(RawMaterialIssueResponseModel.ProductionProductName),
            nameof(RawMaterialIssueResponseModel.RequestedByStaffName),
            nameof(RawMaterialIssueResponseModel.IssuedByStaffName)
        };

        // Search, Sort and ToPageResponse build the page synchronously, so the result is wrapped
        // in Task.FromResult to fit the async signature.
        return Task.FromResult(query
            .Search(request.PageSetting, searchingColumns)
            .Sort(request.PageSetting)
            .ToPageResponse(request.PageSetting));
    }

    public async Task<Result<RawMaterialIssueResponseModel>> GetByIdAsync(int id)
    {
        // GetQuery(true) includes deleted rows, so the DelFg check below reports them as not found
        // as well.
        var item = await GetQuery(true).FirstOrDefaultAsync(x => x.Id == id);

        if (item is null || item.DelFg)
        {
            return Result<RawMaterialIssueResponseModel>.NotFoundError(
                "{0} is not found.".Format("Raw Material Issue"),
                null);
        }

        return Result<RawMaterialIssueResponseModel>.Success(item, "Success");
    }

    public async Task<Result<RawMaterialIssueResponseModel>> CreateAsync(RawMaterialIssueRequestModel request)
    {
        // One transaction covers the withdrawal insert and the ledger posting, so a failed posting
        // leaves no withdrawal behind.
        using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {
            // Validation runs before any write, so an invalid request changes nothing.
            var validationError = await ValidateRequestAsync(request);
            if (validationError is not null)
            {
                return Result<RawMaterialIssueResponseModel>.ValidationError(validationError, null);
            }

            // Asks for an RM-prefixed code and passes a callback that reports whether a
            // WithdrawalNo already exists, so the tracker can test each code for uniqueness.
            var issueNo = await _serialTrackerService.GenerateUniqueSerialCodeAsync(
                "RM",
                code => _context.RmWithdrawals.AnyAsync(x => x.WithdrawalNo == code));
            // A blank code from the tracker stops the create before anything is saved.
            if (string.IsNullOrWhiteSpace(issueNo))
            {
                return Result<RawMaterialIssueResponseModel>.BadRequestError("Invalid serial tracker code.", null);
            }

            var currentDate = _baseService.CurrentMyanmarDateTime;
            var entity = new RmWithdrawal
            {
                WithdrawalNo = issueNo,
                RawMaterialId = request.RawMaterialId,
                RequiredQty = request.RequiredQuantity,
                IssuedQty = request.IssuedQuantity,
                WithdrawalDate = request.IssueDate == default ? DateOnly.FromDateTime(currentDate) : request.IssueDate,
                ProductId = request.ProductId,
                ProductName = null,
                RequestedBy = request.RequestedByStaffId,
                ApprovedBy = request.IssuedByStaffId,
                Remark = request.Remark,
                CreatedDate = currentDate,
                CreatedBy = request.CreatedBy != 0 ? request.CreatedBy : null,
                DelFg = false
            };

            await _context.RmWithdrawals.AddAsync(entity);
            // Saved before posting so that the generated entity.Id exists to key the ledger
            // movement.
            await _context.SaveChangesAsync();

            // If the posting fails, the insert is rolled back and the ledger's message is returned
            // as a validation error.
            var movement = await PostWithdrawalMovementAsync(entity);
            if (!movement.IsSuccess)
            {
                await transaction.RollbackAsync();
                return Result<RawMaterialIssueResponseModel>.ValidationError(movement.Message, null);
            }

            await transaction.CommitAsync();

            // Reloaded through GetQuery after the commit, so the caller gets the joined names and
            // display fields rather than the bare entity.
            var response = await GetQuery(true).FirstAsync(x => x.Id == entity.Id);
            return Result<RawMaterialIssueResponseModel>.Success(response, "{0} is created successfully.".Format("Raw Material Issue"));
        }
        catch (DbUpdateException)
        {
            // Save failures roll back and become a system error with a fixed message; any other
            // exception is rolled back and rethrown.
            await transaction.RollbackAsync();
            return Result<RawMaterialIssueResponseModel>.SystemError(
                "ကုန်ကြမ်းထုတ်ယူမှု စတော့ ပြင်ဆင်မှု မအောင်မြင်ပါ။",
                null);
        }
        catch (Exception)
        {
            await transaction.RollbackAsync();
            throw;
        }
    }

    public async Task<Result<RawMaterialIssueResponseModel>> UpdateAsync(RawMaterialIssueRequestModel request)
    {
        using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {
            // A soft-deleted withdrawal cannot be updated and is reported as not found.
            var entity = await _context.RmWithdrawals.FirstOrDefaultAsync(x => x.Id == request.Id && !x.DelFg);
            if (entity is null)
            {
                return Result<RawMaterialIssueResponseModel>.NotFoundError(
                    "{0} is not found.".Format("Raw Material Issue"),
                    null);
            }

            // The same rules as create apply. They are checked after the row is found, so a
            // missing Id is reported first.
            var validationError = await ValidateRequestAsync(request);
            if (validationError is not null)
            {
                return Result<RawMaterialIssueResponseModel>.ValidationError(validationError, null);
            }

            var currentDate = _baseService.CurrentMyanmarDateTime;
            entity.RawMaterialId = request.RawMaterialId;
            entity.RequiredQty = request.RequiredQuantity;
            entity.IssuedQty = request.IssuedQuantity;
            entity.WithdrawalDate = request.IssueDate == default ? entity.WithdrawalDate : request.IssueDate;
            entity.ProductId = request.ProductId;
            entity.ProductName = null;
            entity.RequestedBy = request.RequestedByStaffId;
            entity.ApprovedBy = request.IssuedByStaffId;
            entity.Remark = request.Remark;
            entity.ModifiedDate = currentDate;
            // ModifiedBy comes from the request, while the ledger movement is still posted with
            // the row's CreatedBy.
            entity.ModifiedBy = request.ModifiedBy;

            _context.RmWithdrawals.Update(entity);
            await _context.SaveChangesAsync();

            // Posts the movement again under the same withdrawal Id, with the new material,
            // quantity and date. A failure undoes the update.
            var movement = await PostWithdrawalMovementAsync(entity);
            if (!movement.IsSuccess)
            {
                await transaction.RollbackAsync();
                return Result<RawMaterialIssueResponseModel>.ValidationError(movement.Message, null);
            }

            await transaction.CommitAsync();

            var response = await GetQuery(true).FirstAsync(x => x.Id == entity.Id);
            return Result<RawMaterialIssueResponseModel>.Success(response, "{0} is updated successfully.".Format("Raw Material Issue"));
        }
        catch (DbUpdateException)
        {
            await transaction.RollbackAsync();
            return Result<RawMaterialIssueResponseModel>.SystemError(
                "ကုန်ကြမ်းထုတ်ယူမှု စတော့ ပြင်ဆင်မှု မအောင်မြင်ပါ။",
                null);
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
            // Only a live row can be deleted, so deleting the same Id a second time returns not
            // found.
            var entity = await _context.RmWithdrawals.FirstOrDefaultAsync(x => x.Id == id && !x.DelFg);
            if (entity is null)
            {
                return Result<bool>.NotFoundError("{0} is not found.".Format("Raw Material Issue"), false);
            }

            var currentDate = _baseService.CurrentMyanmarDateTime;
            // Soft delete: the row stays in place, flagged DelFg, and ModifiedBy is left
            // unchanged.
            entity.DelFg = true;
            entity.ModifiedDate = currentDate;

            _context.RmWithdrawals.Update(entity);
            await _context.SaveChangesAsync();

            // Removes the ledger movement using the same WITHDRAWAL, rm_withdrawal and Id key that
            // PostWithdrawalMovementAsync posts with. This happens after the row is flagged and
            // before the commit.
            await _rmStockLedgerService.RemoveMovementAsync("WITHDRAWAL", "rm_withdrawal", entity.Id);
            await transaction.CommitAsync();

            return Result<bool>.Success(true, "{0} is deleted successfully.".Format("Raw Material Issue"));
        }
        catch (DbUpdateException)
        {
            await transaction.RollbackAsync();
            return Result<bool>.SystemError("ကုန်ကြမ်းထုတ်ယူမှု စတော့ ပြင်ဆင်မှု မအောင်မြင်ပါ။", false);
        }
        catch (Exception)
        {
            await transaction.RollbackAsync();
            throw;
        }
    }

    public async Task<Result<decimal>> GetCurrentStockAsync(int rawMaterialId)
    {
        // Ids of zero or less are rejected before any query, with 0 as the value.
        if (rawMaterialId <= 0)
        {
            return Result<decimal>.ValidationError("ကုန်ကြမ်း ရွေးချယ်ရန် လိုအပ်ပါသည်။", 0);
        }

        return Result<decimal>.Success(await GetCurrentBalanceAsync(rawMaterialId), "Success");
    }

    /// <summary>
    /// Returns the first failing rule's message, or null when every rule passes. Field checks run
    /// before the database lookups, so a request with several faults reports only the first one.
    /// </summary>
    private async Task<string?> ValidateRequestAsync(RawMaterialIssueRequestModel request)
    {
        if (request.RawMaterialId <= 0)
        {
            return "ကုန်ကြမ်း ရွေးချယ်ရန် လိုအပ်ပါသည်။";
        }

        if (request.IssuedQuantity <= 0)
        {
            return "ထုတ်ယူသည့် ပမာဏ ထည့်သွင်းရန် လိုအပ်ပါသည်။";
        }

        if (request.IssueDate == default)
        {
            return "ထုတ်ယူသည့်ရက် ထည့်သွင်းရန် လိုအပ်ပါသည်။";
        }

        if (request.RequestedByStaffId <= 0)
        {
            return "တောင်းခံသူ ရွေးချယ်ရန် လိုအပ်ပါသည်။";
        }

        // Raw material, product and both staff must exist and must not be soft-deleted. The
        // product and the issuing staff are checked only when given.
        var rawMaterial = await _context.RawMaterials.AnyAsync(x => x.Id == request.RawMaterialId && !x.DelFg);
        if (!rawMaterial)
        {
            return "{0} is not found.".Format("Raw Material");
        }

        if (request.ProductId.HasValue)
        {
            // Products are looked up in PurifiedWaterProducts.
            var product = await _context.PurifiedWaterProducts.AnyAsync(x => x.Id == request.ProductId.Value && !x.DelFg);
            if (!product)
            {
                return "{0} is not found.".Format("Product");
            }
        }

        var requestedStaff = await _context.Staff.AnyAsync(x => x.Id == request.RequestedByStaffId && !x.DelFg);
        if (!requestedStaff)
        {
            return "{0} is not found.".Format("Requested By Staff");
        }

        if (request.IssuedByStaffId.HasValue)
        {
            var issuedStaff = await _context.Staff.AnyAsync(x => x.Id == request.IssuedByStaffId.Value && !x.DelFg);
            if (!issuedStaff)
            {
                return "{0} is not found.".Format("Issued By Staff");
            }

        }

        return null;
    }

    public async Task<decimal> GetCurrentBalanceAsync(int rawMaterialId)
    {
        // Reads CurrentBalance from the first live balance row for the material. No row, or a null
        // balance, gives 0, so a material that was never stocked returns 0.
        return await _context.RmStockBalances
            .Where(x => x.RawMaterialId == rawMaterialId && !x.DelFg)
            .Select(x => x.CurrentBalance)
            .FirstOrDefaultAsync() ?? 0;
    }

    private Task<Result<decimal>> PostWithdrawalMovementAsync(RmWithdrawal entity)
    {
        // Stock leaves the store, so the quantity is negated: issuing 25 posts -25, dated
        // WithdrawalDate. The rm_withdrawal source and the withdrawal Id identify this movement
        // for later removal.
        return _rmStockLedgerService.PostMovementAsync(
            entity.RawMaterialId,
            "WITHDRAWAL",
            "rm_withdrawal",
            entity.Id,
            -entity.IssuedQty,
            entity.WithdrawalDate,
            entity.CreatedBy,
            entity.Remark);
    }
}
