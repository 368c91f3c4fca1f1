/*
 * Creates, updates, soft-deletes and reads expense records through Entity Framework Core,
 * returning Result wrappers with a message. Each write runs inside an explicit database
 * transaction: validation comes first, then the tracked entity is changed, saved and committed,
 * and any exception rolls back and is rethrown. Creation also draws a per-date sequence number
 * from the expense_daily_counter table inside that same transaction. All reads go through
 * GetQuery, which projects rows into ExpenseRecordResponseModel and can hide soft-deleted rows.
 */
using Database.AppDbContextModels;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;

namespace Domain.Features.ExpenseFeatures.ExpenseRecordFeatures;

public class ExpenseRecordService : IExpenseRecordService
{
    /// <summary>
    /// One context serves every method, so the counter SQL, the lookups and SaveChangesAsync all
    /// run on the transaction begun by the calling write method.
    /// </summary>
    private readonly Database.AppDbContextModels.AppDbContext _context;
    /// <summary>
    /// Supplies CurrentMyanmarDateTime, the source of every CreatedDate and ModifiedDate set in
    /// this class.
    /// </summary>
    private readonly IBaseService _baseService;

    public ExpenseRecordService(
        Database.AppDbContextModels.AppDbContext context,
        IBaseService baseService)
    {
        _context = context;
        _baseService = baseService;
    }

    /// <summary>
    /// Create a new expense record within a transaction.
    /// </summary>
    public async Task<Result<ExpenseRecordResponseModel>> CreateExpenseRecordAsync(ExpenseRecordRequestModel request)
    {
        // The transaction is begun before validation. An early validation return lets the using
        // declaration dispose it uncommitted, which discards it with no writes done.
        using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {
            var validationError = ValidateRequest(request);
            if (validationError is not null)
            {
                return Result<ExpenseRecordResponseModel>.ValidationError(validationError);
            }

            var now = _baseService.CurrentMyanmarDateTime;

            // Called only after validation passes, so a rejected request never consumes a sequence
            // number.
            var expenseNo = await GenerateExpenseNoAsync(request.ExpenseDate);
            // The total is derived here, never taken from the client: Amount 100.00 with Tax 5.00
            // stores TotalAmount 105.00.
            var totalAmount = request.Amount + request.Tax;

            var entity = new ExpenseRecord
            {
                ExpenseNo = expenseNo,
                ExpenseDate = request.ExpenseDate,
                ExpenseTitle = request.ExpenseTitle,
                ExpenseType = request.ExpenseType,
                Description = request.Description,
                Amount = request.Amount,
                Tax = request.Tax,
                TotalAmount = totalAmount,
                PayeeName = request.PayeeName,
                PayeeAddress = request.PayeeAddress,
                PaymentMethod = request.PaymentMethod,
                CashBankAccount = request.CashBankAccount,
                ReferenceNo = request.ReferenceNo,
                Department = request.Department,
                Status = string.IsNullOrWhiteSpace(request.Status) ? "Draft" : request.Status,
                Remark = request.Remark,
                CreatedDate = now,
                CreatedBy = request.CreatedBy != 0 ? request.CreatedBy : null,
                DelFg = false
            };

            await _context.ExpenseRecords.AddAsync(entity);
            // SaveChangesAsync writes the insert, but only the commit that follows makes both the
            // insert and the counter increment durable.
            await _context.SaveChangesAsync();
            await transaction.CommitAsync();

            // The success result carries only a message, not the created record or its generated
            // ExpenseNo.
            return Result<ExpenseRecordResponseModel>.Success(
                "{0} is created successfully.".Format("Expense Record"));
        }
        catch (Exception)
        {
            // Rolls back on any exception, which also undoes the counter increment, then rethrows
            // so the caller sees the original exception.
            await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>
    /// Update an existing expense record within a transaction.
    /// </summary>
    public async Task<Result<ExpenseRecordResponseModel>> UpdateExpenseRecordAsync(ExpenseRecordRequestModel request)
    {
        using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {
            // Checked before validation and before any query, so a missing id gets a validation
            // error rather than a not-found result.
            if (request.Id <= 0)
            {
                return Result<ExpenseRecordResponseModel>.ValidationError("အသုံးစရိတ် မှတ်တမ်း မတွေ့ပါ။");
            }

            var validationError = ValidateRequest(request);
            if (validationError is not null)
            {
                return Result<ExpenseRecordResponseModel>.ValidationError(validationError);
            }

            // AsTracking makes the context track this entity, so SaveChangesAsync writes the
            // assignments below. Soft-deleted rows never match, so updating one returns not found.
            var entity = await _context.ExpenseRecords
                .AsTracking()
                .FirstOrDefaultAsync(x => x.Id == request.Id && !x.DelFg);

            if (entity is null)
            {
                return Result<ExpenseRecordResponseModel>.NotFoundError(
                    "{0} is not found.".Format("Expense Record"));
            }

            var now = _baseService.CurrentMyanmarDateTime;
            var totalAmount = request.Amount + request.Tax;

            // ExpenseNo, CreatedDate, CreatedBy and DelFg keep their stored values. Every other
            // editable field is overwritten, so a null optional field in the request clears the
            // existing value.
            entity.ExpenseDate = request.ExpenseDate;
            entity.ExpenseTitle = request.ExpenseTitle;
            entity.ExpenseType = request.ExpenseType;
            entity.Description = request.Description;
            entity.Amount = request.Amount;
            entity.Tax = request.Tax;
            entity.TotalAmount = totalAmount;
            entity.PayeeName = request.PayeeName;
            entity.PayeeAddress = request.PayeeAddress;
            entity.PaymentMethod = request.PaymentMethod;
            entity.CashBankAccount = request.CashBankAccount;
            entity.ReferenceNo = request.ReferenceNo;
            entity.Department = request.Department;
            // Unlike create, a blank status keeps the current value instead of resetting to Draft.
            entity.Status = string.IsNullOrWhiteSpace(request.Status) ? entity.Status : request.Status;
            entity.Remark = request.Remark;
            entity.ModifiedDate = now;
            // Taken exactly as sent, so a null ModifiedBy is stored as null.
            entity.ModifiedBy = request.ModifiedBy;

            await _context.SaveChangesAsync();
            await transaction.CommitAsync();

            return Result<ExpenseRecordResponseModel>.Success(
                "{0} is updated successfully.".Format("Expense Record"));
        }
        catch (Exception)
        {
            await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>
    /// Soft delete an expense record within a transaction.
    /// </summary>
    public async Task<Result<ExpenseRecordResponseModel>> DeleteExpenseRecordAsync(int id)
    {
        using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {
            // Only rows that are not soft-deleted match, so deleting an already deleted record
            // returns not found.
            var entity = await _context.ExpenseRecords
                .AsTracking()
                .FirstOrDefaultAsync(x => x.Id == id && !x.DelFg);

            if (entity is null)
            {
                return Result<ExpenseRecordResponseModel>.NotFoundError(
                    "{0} is not found.".Format("Expense Record"));
            }

            var now = _baseService.CurrentMyanmarDateTime;

            // This is a soft delete: the row stays and GetQuery's default filter hides it.
            // ModifiedBy is not set on this path.
            entity.DelFg = true;
            entity.ModifiedDate = now;

            await _context.SaveChangesAsync();
            await transaction.CommitAsync();

            return Result<ExpenseRecordResponseModel>.Success(
                "{0} is deleted successfully.".Format("Expense Record"));
        }
        catch (Exception)
        {
            await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>
    /// Get an expense record by Id.
    /// </summary>
    public async Task<Result<ExpenseRecordResponseModel>> GetExpenseRecordByIdAsync(int id)
    {
        // Queries with deleted rows included, then rejects a deleted match itself, which gives the
        // same not-found result as filtering in the query.
        var data = await GetQuery(includeDeleted: true)
            .FirstOrDefaultAsync(x => x.Id == id);

        if (data is null || data.DelFg)
        {
            return Result<ExpenseRecordResponseModel>.NotFoundError(
                "{0} is not found.".Format("Expense Record"));
        }

        return Result<ExpenseRecordResponseModel>.Success(data, "Success");
    }

    /// <summary>
    /// Get expense records with pagination.
    /// </summary>
    public async Task<Result<PagingResponse<ExpenseRecordResponseModel>>> GetPagination(
        ExpenseRecordListRequestModel request)
    {
        // IncludeDeleted decides whether soft-deleted rows take part in search, sort and paging.
        var query = GetQuery(request.IncludeDeleted);

        // Keyword search covers only these four columns. Search, Sort and ToPageResponse each take
        // their inputs from PageSetting.
        var searchColumns = new List<string> { "ExpenseNo", "ExpenseTitle", "PayeeName", "ReferenceNo" };

        var sortedData = query
            .Search(request.PageSetting, searchColumns)
            .Sort(request.PageSetting);

        return sortedData.ToPageResponse(request.PageSetting);
    }

    // =============================================
    // Helper Methods
    // =============================================

    // Expense no format: EXP-YYYYMMDD#### — sequence is per ExpenseDate (daily counter).
    // Atomic daily counter via upsert on ExpenseDailyCounters (PK: ExpenseDate).
    private async Task<string> GenerateExpenseNoAsync(DateOnly expenseDate)
    {
        // IMPORTANT: Call within an active transaction to ensure the counter increment is rolled back on failure
        // and persists if the subsequent record creation is saved.
        while (true)
        {
            // This upsert is atomic in MySQL/MariaDB, ensuring thread-safe sequence generation.
            await _context.Database.ExecuteSqlInterpolatedAsync($@"
                INSERT INTO expense_daily_counter (expense_date, last_number)
                VALUES ({expenseDate}, 1)
                ON DUPLICATE KEY UPDATE last_number = last_number + 1");

            // Retrieve the updated sequence number for the current date.
            var sequenceNumber = await _context.ExpenseDailyCounters
                .Where(x => x.ExpenseDate == expenseDate)
                .Select(x => x.LastNumber)
                .FirstAsync();

            // D4 pads the sequence to at least four digits: sequence 7 gives the suffix 0007,
            // while 12345 keeps all five digits, so numbers beyond 9999 on one date come out
            // longer.
            var expenseNo = $"EXP-{expenseDate:yyyyMMdd}{sequenceNumber:D4}";

            // Safety check: Although unlikely due to the atomic counter, check if this generated number
            // already exists (e.g., if the counter was manually reset) to prevent unique constraint violations.
            var exists = await _context.ExpenseRecords
                .AnyAsync(x => x.ExpenseNo == expenseNo);

            // The existence check has no DelFg filter, so numbers belonging to soft-deleted
            // records are never reused.
            if (!exists)
            {
                return expenseNo;
            }

            // Should the check ever fail, the loop repeats, incrementing the counter and generating a new number.
        }
    }

    /// <summary>
    /// Checks rules in a fixed order (title, type, amount, tax, payee, payment method, status) and
    /// returns the message for the first one that fails. Returns null when every rule passes.
    /// String lengths are not checked here.
    /// </summary>
    private static string? ValidateRequest(ExpenseRecordRequestModel request)
    {
        if (string.IsNullOrWhiteSpace(request.ExpenseTitle))
        {
            return "အသုံးစရိတ် ခေါင်းစဉ် ထည့်သွင်းရန် လိုအပ်ပါသည်။";
        }

        // ExpenseType and PaymentMethod must each be contained in the All collection of
        // ExpenseTypeOption and ExpensePaymentMethod respectively.
        if (!ExpenseTypeOption.All.Contains(request.ExpenseType))
        {
            return "အသုံးစရိတ် အမျိုးအစား မှားယွင်းနေပါသည်။";
        }

        // Zero is rejected but any positive fraction passes, for example 0.005. Tax, checked next,
        // may be exactly zero.
        if (request.Amount <= 0)
        {
            return "ပမာဏ သည် ၀ ထက် ကြီးရပါမည်။";
        }

        if (request.Tax < 0)
        {
            return "အခွန် သည် ၀ ထက် နည်း၍ မရပါ။";
        }

        if (string.IsNullOrWhiteSpace(request.PayeeName))
        {
            return "ငွေပေးရမည့်သူ အမည် ထည့်သွင်းရန် လိုအပ်ပါသည်။";
        }

        if (!ExpensePaymentMethod.All.Contains(request.PaymentMethod))
        {
            return "ငွေပေးချေမှု နည်းလမ်း မှားယွင်းနေပါသည်။";
        }

        // A blank status is allowed because create replaces it with Draft and update keeps the
        // stored value. A non-blank status must be listed in ExpenseStatus.All.
        if (!string.IsNullOrWhiteSpace(request.Status) && !ExpenseStatus.All.Contains(request.Status))
        {
            return "အခြေအနေ မှားယွင်းနေပါသည်။";
        }

        return null;
    }

    /// <summary>
    /// Returns a deferred query ordered by newest ExpenseDate, then by ExpenseNo descending, and
    /// projected to the response model so only the selected columns are read. Callers add their own
    /// filters, search and paging before it executes.
    /// </summary>
    private IQueryable<ExpenseRecordResponseModel> GetQuery(bool includeDeleted = false)
    {
        var query = _context.ExpenseRecords.AsQueryable();

        if (!includeDeleted)
        {
            // The default path hides soft-deleted rows. GetExpenseRecordByIdAsync, and
            // GetPagination with IncludeDeleted set, skip this filter.
            query = query.Where(x => !x.DelFg);
        }

        return query
            .OrderByDescending(e => e.ExpenseDate)
            .ThenByDescending(e => e.ExpenseNo)
            .Select(e => new ExpenseRecordResponseModel
            {
                Id = e.Id,
                ExpenseNo = e.ExpenseNo,
                ExpenseDate = e.ExpenseDate,
                ExpenseTitle = e.ExpenseTitle,
                ExpenseType = e.ExpenseType,
                Description = e.Description,
                Amount = e.Amount,
                Tax = e.Tax,
                TotalAmount = e.TotalAmount,
                PayeeName = e.PayeeName,
                PayeeAddress = e.PayeeAddress,
                PaymentMethod = e.PaymentMethod,
                CashBankAccount = e.CashBankAccount,
                ReferenceNo = e.ReferenceNo,
                Department = e.Department,
                Status = e.Status,
                Remark = e.Remark,
                DelFg = e.DelFg,
                CreatedDate = e.CreatedDate,
                CreatedBy = e.CreatedBy ?? 0,
                ModifiedDate = e.ModifiedDate,
                ModifiedBy = e.ModifiedBy
            });
    }
}
