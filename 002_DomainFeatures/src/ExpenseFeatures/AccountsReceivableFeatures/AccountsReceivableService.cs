/*
 * Manages Accounts Receivable records: listing, paging, lookup, create, update and soft delete.
 * Every read goes through GetQuery, which projects entities into the response model and by default
 * hides rows with DelFg set; callers then add search, sort or paging on that projection. Create
 * and update share ValidateAmounts, CalculateRemainingAmount and CalculateStatus, so stored
 * remaining amounts and status labels follow the same rules. Create also draws a date-prefixed
 * unique code from the serial tracker, and update keeps that code. Delete only sets DelFg and the
 * modified date, so the row can still be reached through IncludeDeleted queries.
 */
using Database.AppDbContextModels;
using Domain.Features.SerialTrackerFeatures;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;

namespace Domain.Features.ExpenseFeatures.AccountsReceivableFeatures;

public class AccountsReceivableService : IAccountsReceivableService
{
    /// <summary>
    /// These labels are what the Status column stores and what search matches against;
    /// CalculateStatus is the only code shown here that picks one.
    /// </summary>
    private const string UnpaidStatus = "မပေးရသေး";
    private const string PartialStatus = "တစိတ်တပိုင်း";
    private const string PaidStatus = "ပေးပြီး";

    private readonly AppDbContext _context;
    private readonly IBaseService _baseService;
    private readonly ISerialTrackerService _serialTrackerService;

    public AccountsReceivableService(
        AppDbContext context,
        IBaseService baseService,
        ISerialTrackerService serialTrackerService)
    {
        _context = context;
        _baseService = baseService;
        _serialTrackerService = serialTrackerService;
    }

    /// <summary>
    /// Returns all Accounts Receivable records ordered by invoice date descending.
    /// Optionally filters records by search term.
    /// </summary>
    public async Task<Result<List<AccountsReceivableResponseModel>>> GetListAsync(string? searchTerm = null)
    {
        // Uses the default projection, so soft-deleted rows are never listed here.
        var query = GetQuery();

        if (!string.IsNullOrWhiteSpace(searchTerm))
        {
            var term = searchTerm.Trim();
            // The trimmed term is matched as a substring against five columns; Remark is
            // searchable in paging but not here.
            query = query.Where(x =>
                x.ArCode.Contains(term) ||
                x.CustomerName.Contains(term) ||
                x.InvoiceNo.Contains(term) ||
                x.Status.Contains(term) ||
                x.PaymentMethod.Contains(term));
        }

        // Id breaks ties between rows with the same invoice date, which keeps the order stable.
        var result = await query
            .OrderByDescending(x => x.InvoiceDate)
            .ThenByDescending(x => x.Id)
            .ToListAsync();

        return Result<List<AccountsReceivableResponseModel>>.Success(result);
    }

    public async Task<Result<PagingResponse<AccountsReceivableResponseModel>>> GetPagination(AccountsReceivableListRequestModel request)
    {
        var query = GetQuery(request.IncludeDeleted);
        // Search and Sort run on the projected model, so the names from GetSearchableColumns must
        // be response-model property names.
        query = query.Search(request.PageSetting, GetSearchableColumns());
        query = query.Sort(request.PageSetting);

        // The default order applies only when no sort column was requested.
        if (string.IsNullOrWhiteSpace(request.PageSetting.SortColumn))
        {
            query = query
                .OrderByDescending(x => x.InvoiceDate)
                .ThenByDescending(x => x.Id);
        }

        return query.ToPageResponse(request.PageSetting);
    }

    public async Task<Result<AccountsReceivableResponseModel>> GetByIdAsync(long id)
    {
        // Passes true to skip the projection's filter but then excludes DelFg rows itself, so a
        // deleted record is reported as not found.
        var result = await GetQuery(true).FirstOrDefaultAsync(x => x.Id == id && !x.DelFg);

        return result == null
            ? Result<AccountsReceivableResponseModel>.NotFoundError("{0} is not found.".Format("Accounts Receivable"))
            : Result<AccountsReceivableResponseModel>.Success(result);
    }

    /// <summary>
    /// Creates a new Accounts Receivable record.
    /// ArCode is generated from the shared serial tracker store.
    /// RemainingAmount and Status are calculated by backend.
    /// </summary>
    public async Task<Result<AccountsReceivableResponseModel>> CreateAsync(AccountsReceivableRequestModel request)
    {
        var amountValidationError = ValidateAmounts(request);
        if (!string.IsNullOrWhiteSpace(amountValidationError))
        {
            return Result<AccountsReceivableResponseModel>.BadRequestError(amountValidationError);
        }

        // The prefix holds the current date in yyyyMMdd form. The callback checks every row,
        // soft-deleted ones included, so a code is never reused.
        var serialPrefix = $"AR-{_baseService.CurrentMyanmarDateTime:yyyyMMdd}";
        var arCode = await _serialTrackerService.GenerateUniqueSerialCodeAsync(
            serialPrefix,
            async code => await _context.AccountsReceivables.AnyAsync(x => x.ArCode == code));

        // A blank code means no unique code was produced, and nothing is saved.
        if (string.IsNullOrWhiteSpace(arCode))
        {
            return Result<AccountsReceivableResponseModel>.BadRequestError("AR code ထုတ်ယူခြင်း မအောင်မြင်ပါ။");
        }

        // Example: a total of 1000 with 1200 paid gives a remaining amount of 0 and the paid
        // label.
        var remainingAmount = CalculateRemainingAmount(request.TotalAmount, request.PaidAmount);

        // CustomerName and InvoiceNo are trimmed without a null check, so the request must supply
        // them; a blank payment method is stored as Cash.
        var entity = new Database.AppDbContextModels.AccountsReceivable
        {
            ArCode = arCode,
            CustomerName = request.CustomerName.Trim(),
            InvoiceNo = request.InvoiceNo.Trim(),
            InvoiceDate = request.InvoiceDate,
            DueDate = request.DueDate,
            TotalAmount = request.TotalAmount,
            PaidAmount = request.PaidAmount,
            RemainingAmount = remainingAmount,
            Status = CalculateStatus(request.TotalAmount, request.PaidAmount),
            PaymentMethod = string.IsNullOrWhiteSpace(request.PaymentMethod) ? "Cash" : request.PaymentMethod.Trim(),
            Remark = request.Remark,
            DelFg = false,
            CreatedDate = _baseService.CurrentMyanmarDateTime,
            CreatedBy = request.CreatedBy
        };

        await _context.AccountsReceivables.AddAsync(entity);
        await _context.SaveChangesAsync();

        return Result<AccountsReceivableResponseModel>.Success("{0} is created successfully.".Format("Accounts Receivable"));
    }

    /// <summary>
    /// Updates an existing Accounts Receivable record.
    /// ArCode is not changed after creation.
    /// RemainingAmount and Status are calculated again by backend.
    /// </summary>
    public async Task<Result<AccountsReceivableResponseModel>> UpdateAsync(AccountsReceivableRequestModel request)
    {
        // Amounts are validated before the lookup, so an invalid request is refused even when the
        // record does not exist.
        var amountValidationError = ValidateAmounts(request);
        if (!string.IsNullOrWhiteSpace(amountValidationError))
        {
            return Result<AccountsReceivableResponseModel>.BadRequestError(amountValidationError);
        }

        // Soft-deleted rows cannot be updated; they are reported as not found.
        var entity = await _context.AccountsReceivables.FirstOrDefaultAsync(x => x.Id == request.Id && !x.DelFg);

        if (entity == null)
        {
            return Result<AccountsReceivableResponseModel>.NotFoundError("{0} is not found.".Format("Accounts Receivable"));
        }

        // Every editable field is overwritten from the request, so a caller must send the full
        // record. ArCode, CreatedDate and CreatedBy are left as they are.
        entity.CustomerName = request.CustomerName.Trim();
        entity.InvoiceNo = request.InvoiceNo.Trim();
        entity.InvoiceDate = request.InvoiceDate;
        entity.DueDate = request.DueDate;
        entity.TotalAmount = request.TotalAmount;
        entity.PaidAmount = request.PaidAmount;
        // Remaining amount and status are recalculated from the new amounts rather than taken from
        // the request.
        entity.RemainingAmount = CalculateRemainingAmount(request.TotalAmount, request.PaidAmount);
        entity.Status = CalculateStatus(request.TotalAmount, request.PaidAmount);
        entity.PaymentMethod = string.IsNullOrWhiteSpace(request.PaymentMethod) ? "Cash" : request.PaymentMethod.Trim();
        entity.Remark = request.Remark;
        entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
        entity.ModifiedBy = request.ModifiedBy;

        _context.AccountsReceivables.Update(entity);
        await _context.SaveChangesAsync();

        return Result<AccountsReceivableResponseModel>.Success("{0} is updated successfully.".Format("Accounts Receivable"));
    }

    /// <summary>
    /// Performs soft delete by setting DelFg = true.
    /// </summary>
    public async Task<Result<AccountsReceivableResponseModel>> DeleteAsync(long id)
    {
        // Deleting a row that is already deleted returns not found, so a repeated delete is
        // reported as an error.
        var entity = await _context.AccountsReceivables.FirstOrDefaultAsync(x => x.Id == id && !x.DelFg);
        if (entity == null)
        {
            return Result<AccountsReceivableResponseModel>.NotFoundError("{0} is not found.".Format("Accounts Receivable"));
        }

        entity.DelFg = true;
        entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
        _context.AccountsReceivables.Update(entity);
        await _context.SaveChangesAsync();

        return Result<AccountsReceivableResponseModel>.Success("{0} is deleted successfully.".Format("Accounts Receivable"));
    }

    /// <summary>
    /// Clamps overpayment to zero: a total of 500 with 300 paid gives 200, and a total of 500 with
    /// 700 paid gives 0.
    /// </summary>
    private static decimal CalculateRemainingAmount(decimal totalAmount, decimal paidAmount)
    {
        var remainingAmount = totalAmount - paidAmount;
        return remainingAmount < 0 ? 0 : remainingAmount;
    }

    /// <summary>
    /// Example with a total of 500: paying 0 gives the unpaid label, 200 the partial label, and 500
    /// or more the paid label.
    /// </summary>
    private static string CalculateStatus(decimal totalAmount, decimal paidAmount)
    {
        if (paidAmount <= 0) return UnpaidStatus;
        if (paidAmount < totalAmount) return PartialStatus;
        return PaidStatus;
    }

    /// <summary>
    /// Returns the first rule that fails as a user-facing message, or null when both pass. A total
    /// must be above zero; a paid amount may be zero or larger than the total, but not negative.
    /// </summary>
    private static string? ValidateAmounts(AccountsReceivableRequestModel request)
    {
        if (request.TotalAmount <= 0)
        {
            return "စုစုပေါင်း ပမာဏသည် 0 ထက်ကြီးရမည်။";
        }

        if (request.PaidAmount < 0)
        {
            return "ပေးပြီး ပမာဏသည် 0 ထက် မနည်းရပါ။";
        }

        return null;
    }

    /// <summary>
    /// The names must match response-model properties because search runs on the projected query;
    /// unlike GetListAsync, this list also includes Remark.
    /// </summary>
    private static List<string> GetSearchableColumns()
    {
        return new List<string>
        {
            nameof(AccountsReceivableResponseModel.ArCode),
            nameof(AccountsReceivableResponseModel.CustomerName),
            nameof(AccountsReceivableResponseModel.InvoiceNo),
            nameof(AccountsReceivableResponseModel.Status),
            nameof(AccountsReceivableResponseModel.PaymentMethod),
            nameof(AccountsReceivableResponseModel.Remark)
        };
    }

    /// <summary>
    /// Returns a query that has not run yet; the filter and projection are executed in the database
    /// when a caller materializes it. Passing true drops the DelFg filter, which the history view
    /// and GetByIdAsync rely on.
    /// </summary>
    private IQueryable<AccountsReceivableResponseModel> GetQuery(bool includeDeleted = false)
    {
        var query = _context.AccountsReceivables
            .AsQueryable();

        if (!includeDeleted)
        {
            query = query.Where(x => !x.DelFg);
        }

        return query.Select(x => new AccountsReceivableResponseModel
        {
            Id = x.Id,
            ArCode = x.ArCode,
            CustomerName = x.CustomerName,
            InvoiceNo = x.InvoiceNo,
            InvoiceDate = x.InvoiceDate,
            DueDate = x.DueDate,
            TotalAmount = x.TotalAmount,
            PaidAmount = x.PaidAmount,
            RemainingAmount = x.RemainingAmount,
            Status = x.Status,
            PaymentMethod = x.PaymentMethod,
            Remark = x.Remark,
            DelFg = x.DelFg,
            CreatedDate = x.CreatedDate,
            CreatedBy = x.CreatedBy,
            ModifiedDate = x.ModifiedDate,
            ModifiedBy = x.ModifiedBy
        });
    }
}
