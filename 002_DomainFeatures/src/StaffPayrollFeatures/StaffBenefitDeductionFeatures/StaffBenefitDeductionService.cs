/*
 * Records benefit and deduction line items for each staff member. Benefits and deductions live in
 * separate tables but share one request shape, and its Type field ("BENEFIT" or "DEDUCTION") picks
 * the table. Create and update run ValidateRequest, confirm the staff row exists and is not
 * soft-deleted, then call NormalizeDates before copying the request onto an entity. The read
 * methods merge both tables into one line list, per-staff summaries or frequency totals. Rows are
 * only soft-deleted through DelFg, and every query filters it out. Once SettleForPayrollAsync sets
 * a row's PayrollId, update and delete refuse that row and SettleStaffAsync skips it.
 */
using Database.AppDbContextModels;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;

namespace Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures;

/// <summary>
/// Keeps no state beyond the two injected services, so every call reads and writes through the
/// shared AppDbContext.
/// </summary>
public class StaffBenefitDeductionService : IStaffBenefitDeductionService
{
    /// <summary>
    /// Each write method commits its changes with a single SaveChangesAsync call on this context.
    /// </summary>
    private readonly AppDbContext _context;
    /// <summary>
    /// Supplies CurrentMyanmarDateTime, which stamps CreatedDate and ModifiedDate.
    /// </summary>
    private readonly IBaseService _baseService;

    public StaffBenefitDeductionService(AppDbContext context, IBaseService baseService)
    {
        _context = context;
        _baseService = baseService;
    }

    /// <summary>
    /// Validation runs before any database access, so a bad request returns an error without a
    /// query. The staff lookup then ensures the line points at an existing, not-deleted staff row
    /// before anything is written.
    /// </summary>
    public async Task<Result<StaffBenefitDeductionLineResponseModel>> CreateAsync(StaffBenefitDeductionRequestModel request)
    {
        try
        {
            var validation = ValidateRequest(request);
            if (validation is not null)
                return validation;

            var staff = await _context.Staff.FirstOrDefaultAsync(s => s.Id == request.StaffId && !s.DelFg);
            if (staff is null)
                return Result<StaffBenefitDeductionLineResponseModel>.NotFoundError("{0} is not found.".Format("Staff"));

            // Must run before ToBenefitEntity or ToDeductionEntity, because both copy EntryDate
            // and TargetMonth straight from the request. A monthly row is therefore stored with
            // EntryDate on day 1 of its target month.
            NormalizeDates(request);

            // Validation has already limited Type to "BENEFIT" or "DEDUCTION", so the else branch
            // handles deductions only.
            if (IsBenefit(request.Type))
            {
                var entity = ToBenefitEntity(request);
                entity.CreatedDate = _baseService.CurrentMyanmarDateTime;
                entity.CreatedBy = request.CreatedBy;
                // Setting DelFg false explicitly makes the new row visible to the !DelFg filter
                // used by every read.
                entity.DelFg = false;
                await _context.StaffBenefits.AddAsync(entity);
                await _context.SaveChangesAsync();
                // The response is built after SaveChangesAsync, so any store-generated Id is
                // already on the entity.
                return Result<StaffBenefitDeductionLineResponseModel>.Success(
                    ToLineResponse(entity, staff, "BENEFIT"),
                    "{0} is created successfully.".Format("Staff Benefit"));
            }
            else
            {
                var entity = ToDeductionEntity(request);
                entity.CreatedDate = _baseService.CurrentMyanmarDateTime;
                entity.CreatedBy = request.CreatedBy;
                entity.DelFg = false;
                await _context.StaffDeductions.AddAsync(entity);
                await _context.SaveChangesAsync();
                return Result<StaffBenefitDeductionLineResponseModel>.Success(
                    ToLineResponse(entity, staff, "DEDUCTION"),
                    "{0} is created successfully.".Format("Staff Deduction"));
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Follows the same order as CreateAsync (validate, check staff, normalize), then loads the
    /// existing row by request.Id from the table Type selects. Type cannot move a row between
    /// tables: a request with the other Type looks up request.Id in the other table.
    /// </summary>
    public async Task<Result<StaffBenefitDeductionLineResponseModel>> UpdateAsync(StaffBenefitDeductionRequestModel request)
    {
        try
        {
            var validation = ValidateRequest(request);
            if (validation is not null)
                return validation;

            var staff = await _context.Staff.FirstOrDefaultAsync(s => s.Id == request.StaffId && !s.DelFg);
            if (staff is null)
                return Result<StaffBenefitDeductionLineResponseModel>.NotFoundError("{0} is not found.".Format("Staff"));

            NormalizeDates(request);

            if (IsBenefit(request.Type))
            {
                var entity = await _context.StaffBenefits.FirstOrDefaultAsync(x => x.Id == request.Id && !x.DelFg);
                if (entity is null)
                    return Result<StaffBenefitDeductionLineResponseModel>.NotFoundError("{0} is not found.".Format("Staff Benefit"));

                // PayrollId is set only by SettleForPayrollAsync here. Once it is set, the row is
                // locked so payroll figures built from it stay unchanged.
                if (entity.PayrollId.HasValue)
                    return Result<StaffBenefitDeductionLineResponseModel>.ValidationError("လစာတွက်ချက်မှုတွင် ထည့်သွင်းပြီးဖြစ်သော မှတ်တမ်းကို ပြင်ဆင်၍မရပါ။");

                // Overwrites every editable field from the request, including StaffId and
                // IsSettled. The caller must send the whole record, not just the changed fields.
                ApplyBenefitFields(entity, request);
                entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                entity.ModifiedBy = request.ModifiedBy;
                // CreatedDate and CreatedBy keep their loaded values; only the Modified pair is
                // restamped.
                _context.StaffBenefits.Update(entity);
                await _context.SaveChangesAsync();
                return Result<StaffBenefitDeductionLineResponseModel>.Success(
                    ToLineResponse(entity, staff, "BENEFIT"),
                    "{0} is updated successfully.".Format("Staff Benefit"));
            }
            else
            {
                var entity = await _context.StaffDeductions.FirstOrDefaultAsync(x => x.Id == request.Id && !x.DelFg);
                if (entity is null)
                    return Result<StaffBenefitDeductionLineResponseModel>.NotFoundError("{0} is not found.".Format("Staff Deduction"));

                if (entity.PayrollId.HasValue)
                    return Result<StaffBenefitDeductionLineResponseModel>.ValidationError("လစာတွက်ချက်မှုတွင် ထည့်သွင်းပြီးဖြစ်သော မှတ်တမ်းကို ပြင်ဆင်၍မရပါ။");

                ApplyDeductionFields(entity, request);
                entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                entity.ModifiedBy = request.ModifiedBy;
                _context.StaffDeductions.Update(entity);
                await _context.SaveChangesAsync();
                return Result<StaffBenefitDeductionLineResponseModel>.Success(
                    ToLineResponse(entity, staff, "DEDUCTION"),
                    "{0} is updated successfully.".Format("Staff Deduction"));
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Soft delete: setting DelFg drops the row from every query here while the record stays in the
    /// table. No request validation runs. Type alone picks the table, and any value other than
    /// "BENEFIT", in any case, is treated as a deduction.
    /// </summary>
    public async Task<Result<StaffBenefitDeductionLineResponseModel>> DeleteAsync(StaffBenefitDeductionDeleteRequestModel request)
    {
        try
        {
            if (IsBenefit(request.Type))
            {
                var entity = await _context.StaffBenefits.FirstOrDefaultAsync(x => x.Id == request.Id && !x.DelFg);
                if (entity is null)
                    return Result<StaffBenefitDeductionLineResponseModel>.NotFoundError("{0} is not found.".Format("Staff Benefit"));

                // Rows linked to a payroll cannot be deleted, matching the same rule in
                // UpdateAsync.
                if (entity.PayrollId.HasValue)
                    return Result<StaffBenefitDeductionLineResponseModel>.ValidationError("လစာတွက်ချက်မှုတွင် ထည့်သွင်းပြီးဖြစ်သော မှတ်တမ်းကို ဖျက်၍မရပါ။");

                entity.DelFg = true;
                entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                _context.StaffBenefits.Update(entity);
                await _context.SaveChangesAsync();
                // The success result carries only a message, no line data.
                return Result<StaffBenefitDeductionLineResponseModel>.Success(
                    "{0} is deleted successfully.".Format("Staff Benefit"));
            }
            else
            {
                var entity = await _context.StaffDeductions.FirstOrDefaultAsync(x => x.Id == request.Id && !x.DelFg);
                if (entity is null)
                    return Result<StaffBenefitDeductionLineResponseModel>.NotFoundError("{0} is not found.".Format("Staff Deduction"));

                if (entity.PayrollId.HasValue)
                    return Result<StaffBenefitDeductionLineResponseModel>.ValidationError("လစာတွက်ချက်မှုတွင် ထည့်သွင်းပြီးဖြစ်သော မှတ်တမ်းကို ဖျက်၍မရပါ။");

                entity.DelFg = true;
                entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                _context.StaffDeductions.Update(entity);
                await _context.SaveChangesAsync();
                return Result<StaffBenefitDeductionLineResponseModel>.Success(
                    "{0} is deleted successfully.".Format("Staff Deduction"));
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Returns the lines of one staff member from both tables, optionally narrowed to one
    /// PayoutFrequency. Both lists are mapped to a single line shape, then filtered in memory by
    /// keyword and sorted newest first.
    /// </summary>
    public async Task<Result<List<StaffBenefitDeductionLineResponseModel>>> GetLinesAsync(StaffBenefitDeductionLineListRequestModel request)
    {
        try
        {
            // The lookup holds every non-deleted staff row, not only request.StaffId. A deleted or
            // missing staff row makes TryGetValue yield null, and BuildLine then fills empty code,
            // name and position.
            var staffLookup = await _context.Staff
                .Where(s => !s.DelFg)
                .ToDictionaryAsync(s => s.Id);

            // When PayoutFrequency is blank, the second Where condition holds for every row, so
            // both frequencies are returned.
            var benefits = await _context.StaffBenefits
                .Where(x => !x.DelFg && x.StaffId == request.StaffId)
                .Where(x => string.IsNullOrWhiteSpace(request.PayoutFrequency) || x.PayoutFrequency == request.PayoutFrequency)
                .ToListAsync();

            var deductions = await _context.StaffDeductions
                .Where(x => !x.DelFg && x.StaffId == request.StaffId)
                .Where(x => string.IsNullOrWhiteSpace(request.PayoutFrequency) || x.PayoutFrequency == request.PayoutFrequency)
                .ToListAsync();

            var lines = new List<StaffBenefitDeductionLineResponseModel>();

            foreach (var b in benefits)
            {
                staffLookup.TryGetValue(b.StaffId, out var staff);
                lines.Add(ToLineResponse(b, staff, "BENEFIT"));
            }

            foreach (var d in deductions)
            {
                staffLookup.TryGetValue(d.StaffId, out var staff);
                lines.Add(ToLineResponse(d, staff, "DEDUCTION"));
            }

            // The keyword search runs after mapping, so it can match display fields such as
            // TypeDisplay and StaffName, ignoring case. A null field counts as no match.
            if (!string.IsNullOrWhiteSpace(request.SearchKeyword))
            {
                var kw = request.SearchKeyword.Trim();
                lines = lines.Where(l =>
                    (l.StaffName?.Contains(kw, StringComparison.OrdinalIgnoreCase) ?? false) ||
                    (l.ItemName?.Contains(kw, StringComparison.OrdinalIgnoreCase) ?? false) ||
                    (l.Remark?.Contains(kw, StringComparison.OrdinalIgnoreCase) ?? false) ||
                    (l.TypeDisplay?.Contains(kw, StringComparison.OrdinalIgnoreCase) ?? false)
                ).ToList();
            }

            // EntryDate descending, then Id descending. Benefit and deduction Ids come from
            // separate tables, and on a full tie the stable LINQ sort keeps benefits ahead of
            // deductions because they were added first.
            lines = lines.OrderByDescending(l => l.EntryDate).ThenByDescending(l => l.Id).ToList();

            return Result<List<StaffBenefitDeductionLineResponseModel>>.Success(lines, "Success");
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Builds one summary per non-deleted staff row that matches the optional keyword, ordered by
    /// StaffCode. Here the keyword is matched in the database against StaffCode, Name and Position,
    /// so its case handling follows the database, not the OrdinalIgnoreCase used in GetLinesAsync.
    /// </summary>
    public async Task<Result<List<StaffBenefitDeductionStaffSummaryResponseModel>>> GetStaffSummariesAsync(StaffBenefitDeductionStaffSummaryListRequestModel request)
    {
        try
        {
            var query = _context.Staff.Where(s => !s.DelFg);
            if (!string.IsNullOrWhiteSpace(request.SearchKeyword))
            {
                var kw = request.SearchKeyword.Trim();
                query = query.Where(s =>
                    (s.StaffCode != null && s.StaffCode.Contains(kw)) ||
                    (s.Name != null && s.Name.Contains(kw)) ||
                    (s.Position != null && s.Position.Contains(kw)));
            }

            var staffList = await query.OrderBy(s => s.StaffCode).ToListAsync();
            // Contains on this list is sent to the database as an IN filter, so each table is read
            // once for all listed staff instead of once per staff member.
            var staffIds = staffList.Select(s => s.Id).ToList();

            var benefits = await _context.StaffBenefits
                .Where(x => !x.DelFg && staffIds.Contains(x.StaffId))
                .ToListAsync();

            var deductions = await _context.StaffDeductions
                .Where(x => !x.DelFg && staffIds.Contains(x.StaffId))
                .ToListAsync();

            var summaries = staffList.Select(s =>
            {
                // Each staff member filters the full fetched lists in memory. A staff member with
                // no rows gets zero for every sum, because Sum over an empty sequence returns 0.
                var staffBenefits = benefits.Where(b => b.StaffId == s.Id).ToList();
                var staffDeductions = deductions.Where(d => d.StaffId == s.Id).ToList();

                // Totals count both settled and unsettled rows; only the remaining amount below
                // uses the unsettled subset.
                var totalBenefits = staffBenefits.Sum(b => b.Amount);
                var totalDeductions = staffDeductions.Sum(d => d.Amount);
                var unsettledBenefits = staffBenefits.Where(b => !b.IsSettled).Sum(b => b.Amount);
                var unsettledDeductions = staffDeductions.Where(d => !d.IsSettled).Sum(d => d.Amount);
                // Amount is always positive after validation, so deductions are netted off the
                // benefits; e.g. 50,000 unsettled benefit less 20,000 unsettled deduction gives 30,000.
                var remaining = unsettledBenefits - unsettledDeductions;

                // The latest TargetMonth among monthly rows is preferred. Without one, the latest
                // EntryDate of any row is shown as month and year. With no rows at all, the
                // display stays null.
                string? settlementMonthDisplay = null;
                // TargetMonth values are compared as text. For the yyyy-MM form that
                // NormalizeDates writes, text order matches calendar order.
                var latestMonthlySettlementMonth = staffBenefits
                    .Where(x => x.PayoutFrequency == "MONTHLY_CLEARING" && !string.IsNullOrWhiteSpace(x.TargetMonth))
                    .Select(x => x.TargetMonth)
                    .Concat(staffDeductions
                        .Where(x => x.PayoutFrequency == "MONTHLY_CLEARING" && !string.IsNullOrWhiteSpace(x.TargetMonth))
                        .Select(x => x.TargetMonth))
                    .OrderByDescending(x => x)
                    .FirstOrDefault();

                if (!string.IsNullOrWhiteSpace(latestMonthlySettlementMonth))
                {
                    settlementMonthDisplay = FormatTargetMonth(latestMonthlySettlementMonth);
                }
                else
                {
                    // The cast to DateOnly? makes FirstOrDefault return null, not DateOnly's
                    // default value, when the staff member has no rows.
                    var lastEntryDate = staffBenefits.Select(b => (DateOnly?)b.EntryDate)
                        .Concat(staffDeductions.Select(d => (DateOnly?)d.EntryDate))
                        .OrderByDescending(d => d)
                        .FirstOrDefault();
                    if (lastEntryDate.HasValue)
                    {
                        settlementMonthDisplay = lastEntryDate.Value.ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    }
                }

                // Name falls back to an empty string, while StaffCode and Position pass through as
                // stored.
                return new StaffBenefitDeductionStaffSummaryResponseModel
                {
                    StaffId = s.Id,
                    StaffCode = s.StaffCode,
                    StaffName = s.Name ?? string.Empty,
                    Position = s.Position,
                    TotalBenefits = totalBenefits,
                    TotalDeductions = totalDeductions,
                    RemainingAmount = remaining,
                    SettlementMonthDisplay = settlementMonthDisplay
                };
            }).ToList();

            return Result<List<StaffBenefitDeductionStaffSummaryResponseModel>>.Success(summaries, "Success");
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Sums one staff member's non-deleted rows, split by type and by payout frequency. Settled and
    /// unsettled rows both count, and a row whose PayoutFrequency is neither clearing value falls
    /// into none of the four totals.
    /// </summary>
    public async Task<Result<StaffBenefitDeductionTotalsResponseModel>> GetTotalsAsync(StaffBenefitDeductionTotalsRequestModel request)
    {
        try
        {
            var benefits = await _context.StaffBenefits
                .Where(x => !x.DelFg && x.StaffId == request.StaffId)
                .ToListAsync();

            var deductions = await _context.StaffDeductions
                .Where(x => !x.DelFg && x.StaffId == request.StaffId)
                .ToListAsync();

            return Result<StaffBenefitDeductionTotalsResponseModel>.Success(
                new StaffBenefitDeductionTotalsResponseModel
                {
                    BenefitDailyTotal = benefits.Where(b => b.PayoutFrequency == "DAILY_CLEARING").Sum(b => b.Amount),
                    BenefitMonthlyTotal = benefits.Where(b => b.PayoutFrequency == "MONTHLY_CLEARING").Sum(b => b.Amount),
                    DeductionDailyTotal = deductions.Where(d => d.PayoutFrequency == "DAILY_CLEARING").Sum(d => d.Amount),
                    DeductionMonthlyTotal = deductions.Where(d => d.PayoutFrequency == "MONTHLY_CLEARING").Sum(d => d.Amount)
                },
                "Success");
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Marks every open row of one staff member as settled in both tables and stamps ModifiedBy on
    /// each. Open means unsettled, not deleted and not linked to a payroll.
    /// </summary>
    public async Task<Result<bool>> SettleStaffAsync(StaffBenefitDeductionSettleRequestModel request)
    {
        try
        {
            // The time is read once so every row settled in this call shares the same
            // ModifiedDate.
            var now = _baseService.CurrentMyanmarDateTime;

            // Settle only items without a linked payroll (ad-hoc settlement)
            var benefits = await _context.StaffBenefits
                .Where(x => !x.DelFg && x.StaffId == request.StaffId && !x.IsSettled && x.PayrollId == null)
                .ToListAsync();

            var deductions = await _context.StaffDeductions
                .Where(x => !x.DelFg && x.StaffId == request.StaffId && !x.IsSettled && x.PayrollId == null)
                .ToListAsync();

            foreach (var benefit in benefits)
            {
                benefit.IsSettled = true;
                benefit.ModifiedDate = now;
                benefit.ModifiedBy = request.ModifiedBy;
            }

            foreach (var deduction in deductions)
            {
                deduction.IsSettled = true;
                deduction.ModifiedDate = now;
                deduction.ModifiedBy = request.ModifiedBy;
            }

            // The queried entities are already tracked, so UpdateRange marks them modified. With
            // an empty list it changes nothing.
            _context.StaffBenefits.UpdateRange(benefits);
            _context.StaffDeductions.UpdateRange(deductions);

            // The save is skipped when nothing was found. The method still returns success, so a
            // staff member with no open rows is not an error.
            if (benefits.Count > 0 || deductions.Count > 0)
                await _context.SaveChangesAsync();

            return Result<bool>.Success(true, "ရှင်းလင်းပြီးပါပြီ။");
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Links the chosen rows to payrollId, marks them settled and returns their summed amounts.
    /// Only ids that belong to staffId and are neither deleted nor settled are touched; any other
    /// id is skipped without error. Example: two open benefits of 10,000 and 5,000 plus one
    /// already-settled id give TotalBenefitsSettled 15,000.
    /// </summary>
    public async Task<Result<StaffBenefitDeductionSettleForPayrollResponseModel>> SettleForPayrollAsync(int staffId, int payrollId, IEnumerable<int> benefitIds, IEnumerable<int> deductionIds)
    {
        try
        {
            // A null id sequence becomes an empty list, and materializing it once keeps the
            // sequence from being enumerated again inside the query.
            var benefitIdList = benefitIds?.ToList() ?? new List<int>();
            var deductionIdList = deductionIds?.ToList() ?? new List<int>();

            // An empty id list skips the database query entirely and yields an empty list.
            var benefits = benefitIdList.Count == 0
                ? new List<StaffBenefit>()
                : await _context.StaffBenefits
                .Where(x => x.StaffId == staffId && !x.DelFg && !x.IsSettled && benefitIdList.Contains(x.Id))
                .ToListAsync();

            var deductions = deductionIdList.Count == 0
                ? new List<StaffDeduction>()
                : await _context.StaffDeductions
                .Where(x => x.StaffId == staffId && !x.DelFg && !x.IsSettled && deductionIdList.Contains(x.Id))
                .ToListAsync();

            var now = _baseService.CurrentMyanmarDateTime;

            foreach (var benefit in benefits)
            {
                benefit.IsSettled = true;
                // Setting PayrollId is what locks these rows: UpdateAsync and DeleteAsync refuse
                // any row with PayrollId set.
                benefit.PayrollId = payrollId;
                benefit.ModifiedDate = now;
            }
            foreach (var deduction in deductions)
            {
                deduction.IsSettled = true;
                deduction.PayrollId = payrollId;
                deduction.ModifiedDate = now;
            }

            if (benefits.Count > 0)
                _context.StaffBenefits.UpdateRange(benefits);
            if (deductions.Count > 0)
                _context.StaffDeductions.UpdateRange(deductions);
            if (benefits.Count > 0 || deductions.Count > 0)
                await _context.SaveChangesAsync();

            // The totals come from the same in-memory lists that were saved, so they match exactly
            // what was written.
            var data = new StaffBenefitDeductionSettleForPayrollResponseModel
            {
                TotalBenefitsSettled = benefits.Sum(b => b.Amount),
                TotalDeductionsSettled = deductions.Sum(d => d.Amount)
            };

            return Result<StaffBenefitDeductionSettleForPayrollResponseModel>.Success(data, "Success");
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Returns the first rule that fails as a validation result, or null when all pass; callers
    /// treat null as valid. The checks run in this order: positive staff id, non-blank item name,
    /// amount above zero, Type exactly one of two case-sensitive values, PayoutFrequency exactly
    /// one of two clearing values, and a TargetMonth for monthly clearing.
    /// </summary>
    private static Result<StaffBenefitDeductionLineResponseModel>? ValidateRequest(StaffBenefitDeductionRequestModel request)
    {
        if (request.StaffId <= 0)
            return Result<StaffBenefitDeductionLineResponseModel>.ValidationError("ဝန်ထမ်း ရွေးချယ်ရန် လိုအပ်ပါသည်။");

        if (string.IsNullOrWhiteSpace(request.ItemName))
            return Result<StaffBenefitDeductionLineResponseModel>.ValidationError("အမည် ထည့်သွင်းရန် လိုအပ်ပါသည်။");

        // Zero is rejected as well as negatives, so a stored Amount is never zero.
        if (request.Amount <= 0)
            return Result<StaffBenefitDeductionLineResponseModel>.ValidationError("ပမာဏသည် ၀ ထက် ကြီးရပါမည်။");

        if (request.Type != "BENEFIT" && request.Type != "DEDUCTION")
            return Result<StaffBenefitDeductionLineResponseModel>.ValidationError("အမျိုးအစား မမှန်ကန်ပါ။");

        if (request.PayoutFrequency != "DAILY_CLEARING" && request.PayoutFrequency != "MONTHLY_CLEARING")
            return Result<StaffBenefitDeductionLineResponseModel>.ValidationError("ရှင်းတမ်း အမျိုးအစား မမှန်ကန်ပါ။");

        // This check covers only presence. NormalizeDates handles the format, and a TargetMonth
        // that does not parse is left as sent.
        if (request.PayoutFrequency == "MONTHLY_CLEARING" && string.IsNullOrWhiteSpace(request.TargetMonth))
            return Result<StaffBenefitDeductionLineResponseModel>.ValidationError("ရှင်းတမ်း လ ရွေးချယ်ရန် လိုအပ်ပါသည်။");

        return null;
    }

    /// <summary>
    /// Changes the request in place. A monthly row gets EntryDate on day 1 of its month and a
    /// yyyy-MM TargetMonth. A daily row loses any TargetMonth and always ends with a set EntryDate.
    /// </summary>
    private static void NormalizeDates(StaffBenefitDeductionRequestModel request)
    {
        if (request.PayoutFrequency == "MONTHLY_CLEARING")
        {
            // Enforce the first day of the target month as EntryDate for consistency.
            if (!string.IsNullOrWhiteSpace(request.TargetMonth) &&
                DateOnly.TryParseExact(request.TargetMonth + "-01", "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var parsed))
            {
                request.EntryDate = parsed;
                request.TargetMonth = parsed.ToString("yyyy-MM", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (request.EntryDate != default)
            {
                // Snaps EntryDate to the first of its month and derives TargetMonth from it; for
                // example, a date on day 17 becomes day 1 of the same month.
                var first = new DateOnly(request.EntryDate.Year, request.EntryDate.Month, 1);
                request.EntryDate = first;
                request.TargetMonth = first.ToString("yyyy-MM", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        else
        {
            // Daily rows are identified by EntryDate alone, so any TargetMonth sent is cleared.
            request.TargetMonth = null;
            if (request.EntryDate == default)
                request.EntryDate = DateOnly.FromDateTime(Shared.DevCode.CurrentMyanmarDateTime);
        }
    }

    /// <summary>
    /// Case-insensitive, so "benefit" also selects the benefit table. This matters in DeleteAsync,
    /// where Type is not validated.
    /// </summary>
    private static bool IsBenefit(string type) => string.Equals(type, "BENEFIT", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// ItemName is trimmed. Id and PayrollId stay unset, and the caller sets the audit fields.
    /// </summary>
    private static StaffBenefit ToBenefitEntity(StaffBenefitDeductionRequestModel request) => new()
    {
        StaffId = request.StaffId,
        PayoutFrequency = request.PayoutFrequency,
        ItemName = request.ItemName.Trim(),
        Amount = request.Amount,
        EntryDate = request.EntryDate,
        TargetMonth = request.TargetMonth,
        IsSettled = request.IsSettled,
        Remark = request.Remark
    };

    private static StaffDeduction ToDeductionEntity(StaffBenefitDeductionRequestModel request) => new()
    {
        StaffId = request.StaffId,
        PayoutFrequency = request.PayoutFrequency,
        ItemName = request.ItemName.Trim(),
        Amount = request.Amount,
        EntryDate = request.EntryDate,
        TargetMonth = request.TargetMonth,
        IsSettled = request.IsSettled,
        Remark = request.Remark
    };

    /// <summary>
    /// Copies the same field set as ToBenefitEntity. A field added to one mapping must be added to
    /// the other, or create and update will store different data.
    /// </summary>
    private static void ApplyBenefitFields(StaffBenefit entity, StaffBenefitDeductionRequestModel request)
    {
        entity.StaffId = request.StaffId;
        entity.PayoutFrequency = request.PayoutFrequency;
        entity.ItemName = request.ItemName.Trim();
        entity.Amount = request.Amount;
        entity.EntryDate = request.EntryDate;
        entity.TargetMonth = request.TargetMonth;
        entity.IsSettled = request.IsSettled;
        entity.Remark = request.Remark;
    }

    private static void ApplyDeductionFields(StaffDeduction entity, StaffBenefitDeductionRequestModel request)
    {
        entity.StaffId = request.StaffId;
        entity.PayoutFrequency = request.PayoutFrequency;
        entity.ItemName = request.ItemName.Trim();
        entity.Amount = request.Amount;
        entity.EntryDate = request.EntryDate;
        entity.TargetMonth = request.TargetMonth;
        entity.IsSettled = request.IsSettled;
        entity.Remark = request.Remark;
    }

    /// <summary>
    /// StaffBenefit and StaffDeduction are separate classes with the same fields, so each needs its
    /// own overload that flattens into BuildLine.
    /// </summary>
    private static StaffBenefitDeductionLineResponseModel ToLineResponse(StaffBenefit entity, Staff? staff, string type)
    {
        return BuildLine(entity.Id, entity.StaffId, staff, type, entity.PayoutFrequency, entity.ItemName, entity.Amount, entity.EntryDate, entity.TargetMonth, entity.IsSettled, entity.Remark, entity.PayrollId);
    }

    private static StaffBenefitDeductionLineResponseModel ToLineResponse(StaffDeduction entity, Staff? staff, string type)
    {
        return BuildLine(entity.Id, entity.StaffId, staff, type, entity.PayoutFrequency, entity.ItemName, entity.Amount, entity.EntryDate, entity.TargetMonth, entity.IsSettled, entity.Remark, entity.PayrollId);
    }

    /// <summary>
    /// A null staff yields empty code, name and position. DateDisplay is dd-MM-yyyy for daily rows.
    /// For any other frequency it is month name and year from TargetMonth, falling back to
    /// EntryDate only when TargetMonth is blank.
    /// </summary>
    private static StaffBenefitDeductionLineResponseModel BuildLine(
        int id, int staffId, Staff? staff, string type, string payoutFrequency,
        string itemName, decimal amount, DateOnly entryDate, string? targetMonth, bool isSettled, string? remark, int? payrollId)
    {
        var isDaily = payoutFrequency == "DAILY_CLEARING";
        return new StaffBenefitDeductionLineResponseModel
        {
            Id = id,
            StaffId = staffId,
            StaffCode = staff?.StaffCode ?? string.Empty,
            StaffName = staff?.Name ?? string.Empty,
            Position = staff?.Position ?? string.Empty,
            Type = type,
            TypeDisplay = type == "BENEFIT" ? "အကျိုးခံစားခွင့်" : "ဖြတ်တောက်ခြင်း",
            PayoutFrequency = payoutFrequency,
            ItemName = itemName,
            Amount = amount,
            EntryDate = entryDate,
            TargetMonth = targetMonth,
            DateDisplay = isDaily
                ? entryDate.ToString("dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture)
                : (FormatTargetMonth(targetMonth) ?? entryDate.ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture)),
            IsSettled = isSettled,
            StatusDisplay = isSettled ? "ရှင်းပြီး" : "ကျန်",
            Remark = remark,
            PayrollId = payrollId
        };
    }

    /// <summary>
    /// Turns a yyyy-MM string into an invariant-culture English month name and year, so month 03
    /// shows as March followed by the year. A blank input returns null, and input that does not
    /// parse is returned unchanged.
    /// </summary>
    private static string? FormatTargetMonth(string? targetMonth)
    {
        if (string.IsNullOrWhiteSpace(targetMonth)) return null;
        if (DateOnly.TryParseExact(targetMonth + "-01", "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d))
            return d.ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture);
        return targetMonth;
    }
}
