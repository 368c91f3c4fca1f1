/*
 * Manages staff salary advances. It creates, edits and soft-deletes advance records, lists them
 * per staff or as paged per-staff totals, and deducts one monthly instalment from a staff payroll.
 * Create and update run in a fixed order: check that the staff exists, normalise the request,
 * validate the amounts against the base salary from GetCurrentBaseSalaryAsync, and only then
 * write. ProcessMonthlyAdvanceDeductionAsync lowers the oldest open advance, adds the instalment
 * to the payroll when the payroll does not already hold it, and books a StaffAdvanceRepayment row.
 * Later deduction calls read that row so they do not deduct twice, and DeleteAsync reads it to
 * refuse deletion.
 */
using Database.AppDbContextModels;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;

namespace Domain.Features.StaffPayrollFeatures.StaffSalaryAdvanceFeatures;

public partial class StaffSalaryAdvanceService : IStaffSalaryAdvanceService
{
    /// <summary>
    /// This is the one context used by every method. Each write path ends in a single
    /// SaveChangesAsync call.
    /// </summary>
    private readonly AppDbContext _context;
    /// <summary>
    /// Used only for the CreatedDate, ModifiedDate and repayment timestamps, through
    /// CurrentMyanmarDateTime.
    /// </summary>
    private readonly IBaseService _baseService;

    public StaffSalaryAdvanceService(AppDbContext context, IBaseService baseService)
    {
        _context = context;
        _baseService = baseService;
    }

    public async Task<Result<List<StaffSalaryAdvanceResponseModel>>> GetAllAsync()
    {
        // Loads everything GetQuery(false) yields in one list, with no paging.
        var result = await GetQuery(false).ToListAsync();

        return Result<List<StaffSalaryAdvanceResponseModel>>.Success(result);
    }

    public Task<Result<PagingResponse<StaffSalaryAdvanceSummaryResponseModel>>> GetPagination(
        StaffSalaryAdvanceListRequestModel request)
    {
        // Builds the per-staff totals, searches them over the four columns from
        // GetSummarySearchableColumns, and applies the requested sort. ToPageResponse returns a
        // plain result, so it is wrapped in a completed task.
        var query = GetSummaryQuery()
            .Search(request.PageSetting, GetSummarySearchableColumns())
            .Sort(request.PageSetting);

        return Task.FromResult(query.ToPageResponse(request.PageSetting));
    }

    public async Task<Result<StaffSalaryAdvanceResponseModel>> GetByIdAsync(int id)
    {
        var item = await GetQuery(false)
            .FirstOrDefaultAsync(x => x.Id == id);

        // Any id that GetQuery(false) does not yield, including an unknown id, gives a not-found
        // result rather than an empty success.
        return item == null
            ? Result<StaffSalaryAdvanceResponseModel>.NotFoundError("{0} is not found.".Format("Staff Salary Advance"))
            : Result<StaffSalaryAdvanceResponseModel>.Success(item);
    }

    public async Task<Result<List<StaffSalaryAdvanceResponseModel>>> GetByStaffIdAsync(int staffId)
    {
        // Newest advance first. Id breaks ties between advances on the same date, so the order
        // stays stable.
        var result = await GetQuery(false)
            .Where(x => x.StaffId == staffId)
            .OrderByDescending(x => x.AdvanceDate)
            .ThenByDescending(x => x.Id)
            .ToListAsync();

        return Result<List<StaffSalaryAdvanceResponseModel>>.Success(result);
    }

    /// <summary>
    /// Normalising must happen before validating, so that the derived monthly amount is the one
    /// checked against the 30% rule. For example, with a base salary of 800,000, an advance of
    /// 300,000 over 3 months gives 100,000 a month. That passes both the 400,000 advance cap and
    /// the 240,000 monthly cap.
    /// </summary>
    public async Task<Result<StaffSalaryAdvanceResponseModel>> CreateAsync(StaffSalaryAdvanceRequestModel request)
    {
        // 1. Validate Staff exists
        var staffExists = await StaffExistsAsync(request.StaffId);
        if (!staffExists)
        {
            return Result<StaffSalaryAdvanceResponseModel>.NotFoundError("{0} is not found.".Format("Staff"));
        }

        // 2. Normalize repayment amount from months
        NormalizeForCreate(request);

        // 3. Validate amounts & base salary rules
        var validationError = await ValidateAmountsAsync(request);
        if (validationError != null)
            return validationError;

        var entity = request.Adapt<StaffSalaryAdvance>();
        // This reads the remaining amount after normalisation. A request marked settled has had
        // its remaining amount set to 0, so it is stored as settled.
        entity.IsSettled = entity.RemainingAmount <= 0;
        entity.CreatedDate = _baseService.CurrentMyanmarDateTime;
        // Set explicitly so the new row is visible to every !DelFg filter.
        entity.DelFg = false;

        await _context.StaffSalaryAdvances.AddAsync(entity);
        await _context.SaveChangesAsync();

        return Result<StaffSalaryAdvanceResponseModel>.Success("{0} is created successfully.".Format("Staff Salary Advance"));
    }

    /// <summary>
    /// The order is the same as in CreateAsync. NormalizeForUpdate does not refill a zero remaining
    /// amount, so sending 0 here marks the advance settled.
    /// </summary>
    public async Task<Result<StaffSalaryAdvanceResponseModel>> UpdateAsync(StaffSalaryAdvanceRequestModel request)
    {
        // 1. Validate Staff exists
        var staffExists = await StaffExistsAsync(request.StaffId);
        if (!staffExists)
        {
            return Result<StaffSalaryAdvanceResponseModel>.NotFoundError("{0} is not found.".Format("Staff"));
        }

        // 2. Normalize repayment amount from months
        NormalizeForUpdate(request);

        // 3. Validate amounts & base salary rules
        var validationError = await ValidateAmountsAsync(request);
        if (validationError != null)
            return validationError;

        // The existence of the advance is checked only after validation passes, so an invalid
        // request for a missing id reports the validation error.
        var entity = await _context.StaffSalaryAdvances
            .FirstOrDefaultAsync(x => x.Id == request.Id && !x.DelFg);

        if (entity == null)
        {
            return Result<StaffSalaryAdvanceResponseModel>.NotFoundError("{0} is not found.".Format("Staff Salary Advance"));
        }

        // Copies the request's mapped values onto the tracked entity, so the fields it maps are
        // overwritten.
        request.Adapt(entity);

        // If the request says settled, NormalizeForUpdate has already set RemainingAmount to 0, so
        // either condition leads to a settled record.
        entity.IsSettled = entity.RemainingAmount <= 0 || request.IsSettled;
        entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;

        _context.StaffSalaryAdvances.Update(entity);
        await _context.SaveChangesAsync();

        return Result<StaffSalaryAdvanceResponseModel>.Success("{0} is updated successfully.".Format("Staff Salary Advance"));
    }

    /// <summary>
    /// Changes only the monthly instalment of a stored advance. The remaining amount and settled
    /// flag are left as they are. It applies the same limits as ValidateAmountsAsync, but measures
    /// them against the stored AdvanceAmount and the salary in force on the stored AdvanceDate.
    /// </summary>
    public async Task<Result<StaffSalaryAdvanceResponseModel>> UpdateRepaymentAsync(
        StaffSalaryAdvanceRepaymentUpdateRequestModel request)
    {
        var entity = await _context.StaffSalaryAdvances
            .FirstOrDefaultAsync(x => x.Id == request.Id && !x.DelFg);

        if (entity == null)
        {
            return Result<StaffSalaryAdvanceResponseModel>.NotFoundError("{0} is not found.".Format("Staff Salary Advance"));
        }

        if (request.MonthlyRepaymentAmount <= 0)
        {
            return Result<StaffSalaryAdvanceResponseModel>.ValidationError(
                "လစဉ်ဆပ်ရမည့်ငွေသည် 0 ထက်ကြီးရမည်။");
        }

        if (request.MonthlyRepaymentAmount > entity.AdvanceAmount)
        {
            return Result<StaffSalaryAdvanceResponseModel>.ValidationError(
                "လစဉ်ဆပ်ရမည့်ငွေသည် ကြိုတင် ထုတ်ယူငွေထက် မများရပါ။");
        }

        var baseSalary = await GetCurrentBaseSalaryAsync(entity.StaffId, entity.AdvanceDate);
        if (baseSalary <= 0)
        {
            return Result<StaffSalaryAdvanceResponseModel>.ValidationError(
                "ဝန်ထမ်း၏ လစာမှတ်တမ်း မတွေ့ပါ။ ကြိုတင်ထုတ်ငွေ မလုပ်ဆောင်မီ ဝန်ထမ်းမှတ်တမ်း ထည့်ပါ။");
        }

        // For example, a base salary of 500,000 allows at most 150,000 a month.
        var monthlyRepaymentLimit = baseSalary * 0.30m;
        if (request.MonthlyRepaymentAmount > monthlyRepaymentLimit)
        {
            return Result<StaffSalaryAdvanceResponseModel>.ValidationError(
                $"လစဉ်ဆပ်ရမည့်ငွေသည် လစဉ်လစာ၏ 30% ({monthlyRepaymentLimit:N0}) ထက် မကျော်ရပါ။");
        }

        entity.MonthlyRepaymentAmount = request.MonthlyRepaymentAmount;
        entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;

        _context.StaffSalaryAdvances.Update(entity);
        await _context.SaveChangesAsync();

        // The row is read back through GetQuery to return the full response model. The code
        // assumes the row just saved is still found.
        var result = await GetQuery(false).FirstOrDefaultAsync(x => x.Id == entity.Id);
        return Result<StaffSalaryAdvanceResponseModel>.Success(result!);
    }

    /// <summary>
    /// Deletion is soft: the row keeps its data and is only flagged with DelFg.
    /// </summary>
    public async Task<Result<StaffSalaryAdvanceResponseModel>> DeleteAsync(int id)
    {
        var entity = await _context.StaffSalaryAdvances
            .FirstOrDefaultAsync(x => x.Id == id && !x.DelFg);

        if (entity == null)
        {
            return Result<StaffSalaryAdvanceResponseModel>.NotFoundError("{0} is not found.".Format("Staff Salary Advance"));
        }

        // Business rule: If already deducted from payroll, cannot delete
        var hasDeductions = await _context.StaffAdvanceRepayments
            .AnyAsync(x => x.AdvanceId == id && !x.DelFg);

        // A single non-deleted repayment row for this advance is enough to block deletion.
        if (hasDeductions)
        {
            return Result<StaffSalaryAdvanceResponseModel>.ValidationError(
                "လစာမှ ဖြတ်တောက်ပြီးသော ကြိုတင်ထုတ်ငွေကို ဖျက်၍မရပါ။");
        }

        entity.DelFg = true;
        entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;

        _context.StaffSalaryAdvances.Update(entity);
        await _context.SaveChangesAsync();

        return Result<StaffSalaryAdvanceResponseModel>.Success("{0} is deleted successfully.".Format("Staff Salary Advance"));
    }


    /// <summary>
    /// Core method for payroll processing.
    /// Called when a staff's salary is calculated for a specific payroll month.
    /// </summary>
    public async Task<Result<StaffAdvanceDeductionResponseModel>> ProcessMonthlyAdvanceDeductionAsync(
        int employeeId, int payrollMonthId)
    {
        // 1. Get the staff's payroll record for this month
        var payroll = await _context.StaffPayrolls
            .FirstOrDefaultAsync(x => x.Id == payrollMonthId && x.StaffId == employeeId && !x.DelFg);

        // payrollMonthId is matched against the payroll row's Id together with the staff id, so a
        // payroll that belongs to another staff gives not found.
        if (payroll == null)
        {
            return Result<StaffAdvanceDeductionResponseModel>.NotFoundError("လစာစာရင်း မတွေ့ပါ။");
        }

        // 2. Get active advance for this staff (oldest first)
        var advance = await _context.StaffSalaryAdvances
            .Where(x => x.StaffId == employeeId && !x.DelFg && !x.IsSettled && x.RemainingAmount > 0)
            .OrderBy(x => x.AdvanceDate)
            .FirstOrDefaultAsync();

        // Only one advance is handled per call: the open one with the earliest AdvanceDate. Others
        // wait until it settles. With no open advance the payroll is left untouched, and the
        // result reports a zero deduction, IsFullySettled true and the stored NetPayable.
        if (advance == null)
        {
            return Result<StaffAdvanceDeductionResponseModel>.Success(new StaffAdvanceDeductionResponseModel
            {
                StaffId = employeeId,
                PayrollId = payroll.Id,
                GrossSalary = payroll.BaseSalary + payroll.AttendanceBonus + payroll.TotalBenefits,
                OtherDeductions = payroll.TotalDeductions,
                ActualDeduction = 0,
                NetSalary = payroll.NetPayable,
                NewRemainingBalance = 0,
                IsFullySettled = true
            });
        }

        // 3. Check if this month's repayment already processed
        var existingRepayment = await _context.StaffAdvanceRepayments
            .FirstOrDefaultAsync(x => x.AdvanceId == advance.Id
                                   && x.PayrollId == payroll.Id && !x.DelFg);

        // This makes repeated calls for the same advance and payroll idempotent. They return the
        // amount already booked and change nothing.
        if (existingRepayment != null)
        {
            return Result<StaffAdvanceDeductionResponseModel>.Success(
                BuildDeductionResponse(payroll, advance, existingRepayment.Amount));
        }

        // 4. Calculate deduction
        var plannedDeduction = advance.MonthlyRepaymentAmount;
        var remainingBalance = advance.RemainingAmount;
        // This caps the last instalment at what is still owed. For example, a monthly amount of
        // 100,000 against 40,000 remaining deducts 40,000, leaving 0.
        var actualDeduction = Math.Min(plannedDeduction, remainingBalance);

        // 5. Update advance record
        advance.RemainingAmount -= actualDeduction;
        // Clamps the balance at zero and closes the advance, so the next call finds no open
        // advance for this one.
        if (advance.RemainingAmount <= 0)
        {
            advance.RemainingAmount = 0;
            advance.IsSettled = true;
        }
        advance.ModifiedDate = _baseService.CurrentMyanmarDateTime;

        // 6. Update payroll deduction, unless the payroll already holds this instalment: a
        // calculated payroll's AdvanceDeduction has the instalment of every open advance, less
        // what is already booked as repayments on it.
        var bookedOnPayroll = await _context.StaffAdvanceRepayments
            .Where(x => x.PayrollId == payroll.Id && !x.DelFg)
            .SumAsync(x => x.Amount);
        // This adds the instalment only when the payroll's unbooked advance deduction is too small
        // to already cover it. For example, with two advances of 100,000 and 50,000 and an
        // AdvanceDeduction of 150,000, the first call finds 150,000 - 0 and does not add. The
        // second call finds 150,000 - 100,000 = 50,000, which is not below 50,000, so it does not
        // add either. If AdvanceDeduction were 0, the first call would add 100,000 and lower
        // NetPayable by 100,000.
        if (payroll.AdvanceDeduction - bookedOnPayroll < actualDeduction)
        {
            payroll.AdvanceDeduction += actualDeduction;
            // Net pay is lowered by the deduction alone. The absence deduction is not stored
            // apart, so the net cannot be rebuilt from the stored parts.
            payroll.NetPayable -= actualDeduction;
            payroll.ModifiedDate = _baseService.CurrentMyanmarDateTime;
            // The payroll is marked for update only when its amounts changed.
            _context.StaffPayrolls.Update(payroll);
        }

        // 7. Create repayment record for audit trail
        var repayment = new StaffAdvanceRepayment
        {
            AdvanceId = advance.Id,
            PayrollId = payroll.Id,
            Amount = actualDeduction,
            RepaymentDate = payroll.PayrollMonth,
            Remark = advance.IsSettled ? "ရှင်းပြီး" : "လစဉ် ဖြတ်တောက်ငွေ",
            CreatedDate = _baseService.CurrentMyanmarDateTime,
            DelFg = false
        };

        // This row is what the existing-repayment check above and DeleteAsync look for. Its Amount
        // is the actual deduction, which may be smaller than the planned instalment.
        await _context.StaffAdvanceRepayments.AddAsync(repayment);

        _context.StaffSalaryAdvances.Update(advance);
        // The advance, the payroll (if changed) and the new repayment are all written by this one
        // save call.
        await _context.SaveChangesAsync();

        // The response reflects the updated NetPayable and the advance's new remaining balance.
        return Result<StaffAdvanceDeductionResponseModel>.Success(
            BuildDeductionResponse(payroll, advance, actualDeduction));

    }

    #region Private Helpers

    /// <summary>
    /// Returns null when every rule passes, otherwise the first failing rule's error. The rules are
    /// checked in this order: remaining not above advance, monthly above 0, monthly not above
    /// advance, a salary record found, advance at most 50% of base salary, and monthly at most 30%
    /// of base salary. For example, a base salary of 600,000 allows an advance of up to 300,000 and
    /// a monthly amount of up to 180,000.
    /// </summary>
    private async Task<Result<StaffSalaryAdvanceResponseModel>?> ValidateAmountsAsync(StaffSalaryAdvanceRequestModel request)
    {
        if (request.RemainingAmount > request.AdvanceAmount)
        {
            return Result<StaffSalaryAdvanceResponseModel>.ValidationError(
                "ကျန်ငွေသည် ကြိုတင် ထုတ်ယူငွေထက် မများရပါ။");
        }

        if (request.MonthlyRepaymentAmount <= 0)
        {
            return Result<StaffSalaryAdvanceResponseModel>.ValidationError(
                "လစဉ်ဆပ်ရမည့်ငွေသည် 0 ထက်ကြီးရမည်။");
        }

        if (request.MonthlyRepaymentAmount > request.AdvanceAmount)
        {
            return Result<StaffSalaryAdvanceResponseModel>.ValidationError(
                "လစဉ်ဆပ်ရမည့်ငွေသည် ကြိုတင် ထုတ်ယူငွေထက် မများရပါ။");
        }

        // ── Base salary business rules ──
        var baseSalary = await GetCurrentBaseSalaryAsync(request.StaffId, request.AdvanceDate);
        // A result of 0 means no job history gave a positive salary, so no limit can be worked
        // out.
        if (baseSalary <= 0)
        {
            return Result<StaffSalaryAdvanceResponseModel>.ValidationError(
                "ဝန်ထမ်း၏ လစာမှတ်တမ်း မတွေ့ပါ။ ကြိုတင်ထုတ်ငွေ မလုပ်ဆောင်မီ ဝန်ထမ်းမှတ်တမ်း ထည့်ပါ။");
        }

        var maxAdvance = baseSalary * 0.50m;
        if (request.AdvanceAmount > maxAdvance)
        {
            return Result<StaffSalaryAdvanceResponseModel>.ValidationError(
                $"ကြိုတင် ထုတ်ယူငွေသည် လစာ၏ 50% ({maxAdvance:N0}) ထက် မကျော်ရပါ။");
        }

        var maxMonthly = baseSalary * 0.30m;
        if (request.MonthlyRepaymentAmount > maxMonthly)
        {
            return Result<StaffSalaryAdvanceResponseModel>.ValidationError(
                $"လစဉ်ဆပ်ရမည့်ငွေသည် လစဉ်လစာ၏ 30% ({maxMonthly:N0}) ထက် မကျော်ရပါ။");
        }

        return null; // No validation errors
    }

    /// <summary>
    /// A positive RepaymentMonths overrides any monthly amount the client sent. For example,
    /// 100,000 over 3 months gives 33,333.33 after rounding to 2 places away from zero. When
    /// RepaymentMonths is 0 or less, the client's monthly amount is kept and then validated as
    /// sent.
    /// </summary>
    private void NormalizeForCreate(StaffSalaryAdvanceRequestModel request)
    {
        if (request.RepaymentMonths > 0)
        {
            request.MonthlyRepaymentAmount = Math.Round(
                request.AdvanceAmount / request.RepaymentMonths, 2, MidpointRounding.AwayFromZero);
        }

        // A new advance with no remaining amount given starts owing the full advance. The settled
        // flag below still takes precedence.
        if (request.RemainingAmount <= 0 && !request.IsSettled)
        {
            request.RemainingAmount = request.AdvanceAmount;
        }

        if (request.IsSettled)
        {
            request.RemainingAmount = 0;
        }
    }

    /// <summary>
    /// Unlike creation, a zero or negative remaining amount is kept as sent, so an update can close
    /// an advance by sending 0.
    /// </summary>
    private void NormalizeForUpdate(StaffSalaryAdvanceRequestModel request)
    {
        if (request.RepaymentMonths > 0)
        {
            request.MonthlyRepaymentAmount = Math.Round(
                request.AdvanceAmount / request.RepaymentMonths, 2, MidpointRounding.AwayFromZero);
        }

        if (request.IsSettled)
        {
            request.RemainingAmount = 0;
        }
    }

    /// <summary>
    /// Gets the staff's base salary from their job history for the relevant period.
    /// </summary>
    private async Task<decimal> GetCurrentBaseSalaryAsync(int staffId, DateOnly effectiveDate)
    {
        // Find job history covering the effective date
        var salary = await _context.StaffJobHistories
            .Where(x => x.StaffId == staffId && !x.DelFg
                     && x.EffectiveStartDate <= effectiveDate
                     && (x.EffectiveEndDate == null || x.EffectiveEndDate >= effectiveDate))
            .OrderByDescending(x => x.EffectiveStartDate)
            .Select(x => x.BaseSalary)
            .FirstOrDefaultAsync();

        // FirstOrDefaultAsync gives 0 when no row matches. Both "no history covering the date" and
        // "a covering row with zero salary" therefore fall through to the next lookup. The three
        // lookups run in order: the row covering the date with the latest start, then the latest
        // open-ended row, then the latest row of any kind.
        if (salary > 0)
            return salary;

        // Fallback: get the most recent active job history
        salary = await _context.StaffJobHistories
            .Where(x => x.StaffId == staffId && !x.DelFg && x.EffectiveEndDate == null)
            .OrderByDescending(x => x.EffectiveStartDate)
            .ThenByDescending(x => x.Id)
            .Select(x => x.BaseSalary)
            .FirstOrDefaultAsync();

        // This fallback uses the current open-ended job even when it starts after the effective
        // date. Id breaks ties between rows with the same start date.
        if (salary > 0)
            return salary;

        // Last resort: most recent job history regardless of end date
        return await _context.StaffJobHistories
            .Where(x => x.StaffId == staffId && !x.DelFg)
            .OrderByDescending(x => x.EffectiveStartDate)
            .ThenByDescending(x => x.Id)
            .Select(x => x.BaseSalary)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Gross pay is base salary plus attendance bonus plus benefits. NetSalary is the stored
    /// NetPayable, taken after any deduction applied in this call, not recomputed from the parts.
    /// </summary>
    private static StaffAdvanceDeductionResponseModel BuildDeductionResponse(
        StaffPayroll payroll, StaffSalaryAdvance advance, decimal actualDeduction)
    {
        return new StaffAdvanceDeductionResponseModel
        {
            StaffId = payroll.StaffId,
            PayrollId = payroll.Id,
            AdvanceId = advance.Id,
            GrossSalary = payroll.BaseSalary + payroll.AttendanceBonus + payroll.TotalBenefits,
            OtherDeductions = payroll.TotalDeductions,
            ActualDeduction = actualDeduction,
            NetSalary = payroll.NetPayable,
            NewRemainingBalance = advance.RemainingAmount,
            IsFullySettled = advance.IsSettled
        };
    }

    /// <summary>
    /// A staff row flagged DelFg counts as missing, so no advance can be created or updated for it.
    /// </summary>
    private async Task<bool> StaffExistsAsync(int staffId)
    {
        return await _context.Staff
            .AnyAsync(x => x.Id == staffId && !x.DelFg);
    }

    /// <summary>
    /// The inner join drops advances of deleted staff and leaves out staff who have no advances.
    /// There is one row per staff. The totals include settled advances, whose remaining amount is
    /// 0, so TotalMonthlyRepaymentAmount also adds up the instalments of closed advances. The
    /// StaffCode ordering is the default before any requested sort is applied.
    /// </summary>
    private IQueryable<StaffSalaryAdvanceSummaryResponseModel> GetSummaryQuery()
    {
        return _context.StaffSalaryAdvances
            .Where(x => !x.DelFg)
            .Join(
                _context.Staff.Where(x => !x.DelFg),
                advance => advance.StaffId,
                staff => staff.Id,
                (advance, staff) => new { advance, staff })
            .GroupBy(staffAdvanceGroup => new
            {
                staffAdvanceGroup.staff.Id,
                staffAdvanceGroup.staff.StaffCode,
                Name = staffAdvanceGroup.staff.Name,
                Position = staffAdvanceGroup.staff.Position,
                staffAdvanceGroup.staff.Nrc
            },
            staffAdvanceGroup => staffAdvanceGroup.advance)
            .OrderBy(staffAdvanceGroup => staffAdvanceGroup.Key.StaffCode)
            .Select(staffAdvanceGroup => new StaffSalaryAdvanceSummaryResponseModel
            {
                StaffId = staffAdvanceGroup.Key.Id,
                StaffCode = staffAdvanceGroup.Key.StaffCode,
                StaffName = staffAdvanceGroup.Key.Name ?? string.Empty,
                PositionName = staffAdvanceGroup.Key.Position,
                NrcNo = staffAdvanceGroup.Key.Nrc,
                TotalAdvanceAmount = staffAdvanceGroup.Sum(x => x.AdvanceAmount),
                TotalMonthlyRepaymentAmount = staffAdvanceGroup.Sum(x => x.MonthlyRepaymentAmount),
                TotalRemainingBalance = staffAdvanceGroup.Sum(x => x.RemainingAmount)
            });
    }

    /// <summary>
    /// nameof keeps these column names in step with the summary model's property names if those
    /// properties are renamed.
    /// </summary>
    private static List<string> GetSummarySearchableColumns()
    {
        return
        [
            nameof(StaffSalaryAdvanceSummaryResponseModel.StaffCode),
            nameof(StaffSalaryAdvanceSummaryResponseModel.StaffName),
            nameof(StaffSalaryAdvanceSummaryResponseModel.PositionName),
            nameof(StaffSalaryAdvanceSummaryResponseModel.NrcNo)
        ];
    }

    #endregion
}
