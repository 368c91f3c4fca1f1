/*
 * Computes, stores and pays out one staff member's salary for a calendar month, and lists the same
 * figures for a page of staff. Every path turns a year and month into a first-to-last-day range
 * and gathers the inputs: the job history base salary, attendance marks, unsettled
 * monthly-clearing benefits and deductions routed to their settlement month, and salary advances.
 * These inputs feed ComputeAmounts, in batch queries per page for the list and through
 * ComputeForStaffAsync for a single staff. A payroll row goes from none (shown as PENDING) to
 * CALCULATED through CalculateAsync, then to PAID through PayOutAsync, which accepts only a
 * CALCULATED row and settles benefit, deduction and advance rows inside a transaction. Once a row
 * exists, its stored amounts are shown in place of freshly computed ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Database;
using Database.AppDbContextModels;
using Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;
using Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;

#nullable enable

namespace Domain.Features.StaffPayrollFeatures.SalaryPayoutFeatures;

/// <summary>
/// Dependencies arrive through the primary constructor; the bonus-setting service supplies the
/// month's attendance rule and the benefit/deduction service settles rows during payout.
/// </summary>
public class SalaryPayoutService(
    AppDbContext context,
    IBaseService baseService,
    IAttendanceBonusSettingService attendanceBonusSettingService,
    IStaffBenefitDeductionService staffBenefitDeductionService) : ISalaryPayoutService
{
    /// <summary>
    /// Used by every query here and passed into SettleSalaryAdvancesForPayrollAsync, so the payout
    /// transaction begun on it spans the payroll and advance writes made during payout.
    /// </summary>
    private readonly AppDbContext _context = context;
    /// <summary>
    /// Supplies CurrentMyanmarDateTime, used for created, modified and paid stamps and as today's
    /// date for attendance completeness.
    /// </summary>
    private readonly IBaseService _baseService = baseService;
    private readonly IAttendanceBonusSettingService _attendanceBonusSettingService = attendanceBonusSettingService;
    private readonly IStaffBenefitDeductionService _staffBenefitDeductionService = staffBenefitDeductionService;

    /// <summary>
    /// Builds one row per staff on the requested page. A row with a stored payroll for the month
    /// shows its amounts, a row with job history but no payroll shows a live preview, and a row
    /// with neither shows zeros and PENDING. Related data is loaded with one query per table for
    /// the whole page, then grouped by StaffId.
    /// </summary>
    public async Task<Result<PagingResponse<SalaryPayoutListRowResponseModel>>> GetListPaginatedAsync(
        SalaryPayoutListRequestModel request)
    {
        // A missing PageSetting falls back to the model's own defaults.
        PageSettingModel pageSetting = request.PageSetting ?? new PageSettingModel();

        // Soft-deleted staff are excluded; StaffCode order is the base order before the Search and
        // Sort extensions apply the page settings.
        IQueryable<Staff> query = _context.Staff
            .Where(x => x.DelFg == false)
            .OrderBy(x => x.StaffCode)
            .AsQueryable();
        // Search receives the columns it may match against.
        query = query.Search(pageSetting, new List<string> { "StaffCode", "Name", "Position" });
        query = query.Sort(pageSetting);

        // Counted after filtering but before paging, so TotalCount is the size of the whole
        // filtered list, not of this page.
        int totalCount = await query.CountAsync();
        // PageNo is one-based: page 3 with PageSize 20 skips 40 rows and takes the next 20.
        List<Staff> pagedStaff = await query
            .Skip((pageSetting.PageNo - 1) * pageSetting.PageSize)
            .Take(pageSetting.PageSize)
            .ToListAsync();

        // Past the last page nothing more is queried; the response still carries the full
        // TotalCount.
        if (pagedStaff.Count == 0)
        {
            return Result<PagingResponse<SalaryPayoutListRowResponseModel>>.Success(
                new PagingResponse<SalaryPayoutListRowResponseModel>
                {
                    DataList = new List<SalaryPayoutListRowResponseModel>(),
                    TotalCount = totalCount
                },
                "Success");
        }

        (DateOnly monthStart, DateOnly monthEnd) = GetPayrollMonth(request.Year, request.Month);
        // The last day's number is the month's length, e.g. 30 for April, 28 or 29 for February.
        int calendarDaysInMonth = monthEnd.Day;
        // Every batch query below is limited to these ids, so the work grows with the page size
        // rather than the total staff count.
        List<int> staffIds = pagedStaff.Select(s => s.Id).ToList();

        // Rate base for the row's display-only "Monthly Salary" reading -
        // one batch query for the page instead of a lookup per row, same
        // rule ComputeForStaffAsync uses (latest job history as of month end).
        List<StaffJobHistory> jobHistories = await _context.StaffJobHistories
            .Where(x => !x.DelFg
                && staffIds.Contains(x.StaffId)
                && x.EffectiveStartDate <= monthEnd
                && (x.EffectiveEndDate == null || x.EffectiveEndDate >= monthStart))
            .ToListAsync();
        // Keeps, per staff, the overlapping history row with the latest EffectiveStartDate; staff
        // with no overlapping row are missing from the map and treated as having no job history.
        Dictionary<int, StaffJobHistory> jobHistoryByStaffId = jobHistories
            .GroupBy(x => x.StaffId)
            .ToDictionary(g => g.Key, g => g.OrderByDescending(x => x.EffectiveStartDate).First());

        // Attendance for the whole page in one query, counted only from
        // each staff's joining date onward.
        var attendanceRowsQuery = _context.StaffAttendances
            .Join(
                _context.Staff,
                x => x.StaffId,
                s => s.Id,
                (x, s) => new { x, s })
            .Where(joined => !joined.x.DelFg
                && staffIds.Contains(joined.x.StaffId)
                && joined.x.AttendanceDate >= monthStart
                && joined.x.AttendanceDate <= monthEnd
                && joined.x.AttendanceDate >= joined.s.JoinDate);

        // Only StaffId and Status are needed for counting, so only those columns are pulled.
        var attendanceRows = await attendanceRowsQuery
            .Select(joined => new { joined.x.StaffId, joined.x.Status })
            .ToListAsync();

        // Staff with no attendance row in range get no entry and fall back to
        // AttendanceCounts.None further down.
        Dictionary<int, AttendanceCounts> attendanceByStaffId = attendanceRows
            .GroupBy(x => x.StaffId)
            .ToDictionary(
                g => g.Key,
                g => CountAttendance(g.Select(x => x.Status)));

        // Loaded before the benefit and deduction filters because SettlesIn routes each row
        // forward past months already paid.
        Dictionary<int, HashSet<DateOnly>> paidMonthsByStaffId =
            await GetPaidMonthsAsync(staffIds);

        // Only unsettled MONTHLY_CLEARING rows are candidates for this month's payout.
        IQueryable<StaffBenefit> benefitsQuery = _context.StaffBenefits
            .Where(x => !x.DelFg
                && staffIds.Contains(x.StaffId)
                && !x.IsSettled
                && x.PayoutFrequency == "MONTHLY_CLEARING");
        // Materialised first because SettlesIn runs in memory; only rows whose settlement month is
        // this month are kept.
        List<StaffBenefit> benefits = (await benefitsQuery.ToListAsync())
            .Where(x => SettlesIn(x.StaffId, x.EntryDate, x.TargetMonth, monthStart, paidMonthsByStaffId))
            .ToList();
        // Per-staff total of the benefit amounts that settle this month.
        Dictionary<int, decimal> benefitsByStaffId = benefits
            .GroupBy(x => x.StaffId)
            .ToDictionary(g => g.Key, g => g.Sum(x => x.Amount));

        // Mirrors the benefit query and filter for deductions.
        IQueryable<StaffDeduction> deductionsQuery = _context.StaffDeductions
            .Where(x => !x.DelFg
                && staffIds.Contains(x.StaffId)
                && !x.IsSettled
                && x.PayoutFrequency == "MONTHLY_CLEARING");
        List<StaffDeduction> deductions = (await deductionsQuery.ToListAsync())
            .Where(x => SettlesIn(x.StaffId, x.EntryDate, x.TargetMonth, monthStart, paidMonthsByStaffId))
            .ToList();
        Dictionary<int, decimal> deductionsByStaffId = deductions
            .GroupBy(x => x.StaffId)
            .ToDictionary(g => g.Key, g => g.Sum(x => x.Amount));

        // Every advance taken up to month end, settled or not; settled ones deduct 0 but their
        // repayments still count toward what was owed at month start.
        List<StaffSalaryAdvance> installmentAdvances = await GetAdvancesForMonthAsync(staffIds, monthEnd);
        // Repayments booked on this month's or later payrolls, per advance id, used to rebuild
        // each balance as of month start.
        Dictionary<int, decimal> repaidFromMonth = await GetRepaidFromMonthAsync(installmentAdvances, monthStart);
        Dictionary<int, List<StaffSalaryAdvance>> advancesByStaffId = installmentAdvances
            .GroupBy(x => x.StaffId)
            .ToDictionary(g => g.Key, g => g.ToList());

        // One query for the payroll rows of the whole page.
        List<StaffPayroll> existingPayrollsForPage = await _context.StaffPayrolls
            .Where(x => !x.DelFg
                && staffIds.Contains(x.StaffId)
                && x.PayrollMonth == monthStart)
            .ToListAsync();
        // ToDictionary throws on a duplicate key, so this relies on at most one non-deleted
        // payroll row per staff and month.
        Dictionary<int, StaffPayroll> existingPayrollByStaffId =
            existingPayrollsForPage.ToDictionary(x => x.StaffId);

        // Fetched once for the page since the rule is month-level; null means no rule is
        // configured.
        AttendanceBonusSettingResponseModel? bonusSetting =
            await _attendanceBonusSettingService.GetRuleForMonthAsync(monthStart.Year, monthStart.Month);

        List<SalaryPayoutListRowResponseModel> rows = new();
        foreach (Staff staff in pagedStaff)
        {
            // Null when no history overlaps the month.
            StaffJobHistory? jobHistory = jobHistoryByStaffId.GetValueOrDefault(staff.Id);
            bool hasJobHistory = jobHistory != null;

            decimal benefitsTotal = benefitsByStaffId.GetValueOrDefault(staff.Id);
            decimal deductionsTotal = deductionsByStaffId.GetValueOrDefault(staff.Id);

            // Staff without advances get an empty list, which sums to 0 below.
            List<StaffSalaryAdvance> staffAdvances =
                advancesByStaffId.TryGetValue(staff.Id, out List<StaffSalaryAdvance>? advList)
                    ? advList
                    : new List<StaffSalaryAdvance>();
            // Each advance deducts its monthly amount capped by its remaining balance, or 0 once
            // settled; e.g. 30000 a month against 12000 left deducts 12000.
            decimal advanceDeduction = staffAdvances.Sum(GetAdvanceDeduction);
            // Sum of each advance's balance as it stood before this month's repayments.
            decimal advanceOwed = staffAdvances.Sum(a => GetAdvanceOwedAtMonthStart(a, repaidFromMonth));

            AttendanceCounts attendance = attendanceByStaffId.GetValueOrDefault(staff.Id, AttendanceCounts.None);

            StaffPayroll? existingPayroll = existingPayrollByStaffId.GetValueOrDefault(staff.Id);

            // Values used when neither a stored payroll nor job history exists.
            decimal baseSalary = 0m;
            decimal netPayable = 0m;
            string paymentStatus = "PENDING";

            // A stored payroll takes precedence so the row shows exactly what was calculated or
            // paid, even if attendance or benefits changed afterwards.
            if (existingPayroll != null)
            {
                baseSalary = existingPayroll.BaseSalary;
                netPayable = existingPayroll.NetPayable;
                paymentStatus = existingPayroll.PaymentStatus;
                // The stored totals replace the live sums computed above for this staff.
                benefitsTotal = existingPayroll.TotalBenefits;
                deductionsTotal = existingPayroll.TotalDeductions;
                advanceDeduction = existingPayroll.AdvanceDeduction;
            }
            else if (hasJobHistory)
            {
                // Null unless the staff joined in this month after the 1st.
                int? proratedRemainingDays = GetProratedRemainingDays(staff.JoinDate, monthStart, calendarDaysInMonth);
                // Same formula as the detail path, fed with this page's batch-loaded figures.
                PayoutAmounts amounts = ComputeAmounts(
                    jobHistory!.BaseSalary,
                    calendarDaysInMonth,
                    proratedRemainingDays,
                    attendance.MarkedDays,
                    attendance.AbsentDays,
                    GetAllowedAbsentDays(bonusSetting),
                    bonusSetting?.BonusAmount ?? 0m,
                    benefitsTotal,
                    deductionsTotal,
                    advanceDeduction);
                baseSalary = amounts.BaseSalaryUsed;
                netPayable = amounts.NetPayable;
            }

            (bool canCalculate, bool canPayOut) = ComputeActionFlags(hasJobHistory, existingPayroll);

            // MonthlySalary shows the unprorated job history salary where one exists, while
            // BaseSalary may be prorated or stored.
            rows.Add(new SalaryPayoutListRowResponseModel
            {
                StaffId = staff.Id,
                StaffCode = staff.StaffCode,
                StaffName = staff.Name ?? staff.StaffCode,
                Position = staff.Position,
                TotalBenefits = benefitsTotal,
                TotalDeductions = deductionsTotal,
                AdvanceDeduction = advanceDeduction,
                AdvanceOwed = advanceOwed,
                NetPayable = netPayable,
                BaseSalary = baseSalary,
                MonthlySalary = jobHistory?.BaseSalary ?? baseSalary,
                PayrollMonth = monthStart,
                PaymentStatus = paymentStatus,
                HasJobHistory = hasJobHistory,
                CanCalculate = canCalculate,
                CanPayOut = canPayOut
            });
        }

        // TotalCount is the pre-paging count, not rows.Count.
        return Result<PagingResponse<SalaryPayoutListRowResponseModel>>.Success(
            new PagingResponse<SalaryPayoutListRowResponseModel>
            {
                DataList = rows,
                TotalCount = totalCount
            },
            "Success");
    }

    /// <summary>
    /// Read-only: returns NotFound for a missing or deleted staff, otherwise a fresh computation
    /// merged with any stored payroll by BuildDetailResponse; nothing is saved.
    /// </summary>
    public async Task<Result<SalaryPayoutDetailResponseModel>> GetDetailAsync(
        SalaryPayoutStaffRequestModel request)
    {
        try
        {
            Staff? staff = await _context.Staff
                .FirstOrDefaultAsync(x => x.Id == request.StaffId && !x.DelFg);
            if (staff == null)
            {
                return Result<SalaryPayoutDetailResponseModel>.NotFoundError(
                    "{0} is not found.".Format("Staff"));
            }

            (DateOnly monthStart, DateOnly monthEnd) = GetPayrollMonth(request.Year, request.Month);
            // Looked up only so stored amounts can take the place of fresh ones in the response.
            StaffPayroll? existingPayroll = await _context.StaffPayrolls
                .FirstOrDefaultAsync(x => !x.DelFg
                    && x.StaffId == staff.Id
                    && x.PayrollMonth == monthStart);

            // Computed even when a payroll exists, because attendance completeness, carried
            // amounts and AdvanceOwed come only from the computation.
            StaffPayrollComputation computation = await ComputeForStaffAsync(staff, monthStart, monthEnd);
            return Result<SalaryPayoutDetailResponseModel>.Success(
                BuildDetailResponse(staff, computation, monthStart, existingPayroll),
                "Success");
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Computes one staff's month and stores it as CALCULATED, creating the row or overwriting any
    /// existing row that is not PAID. A PAID row, or a staff without job history for the month,
    /// gets a validation error and nothing is written.
    /// </summary>
    public async Task<Result<SalaryPayoutDetailResponseModel>> CalculateAsync(
        SalaryPayoutStaffRequestModel request)
    {
        try
        {
            Staff? staff = await _context.Staff
                .FirstOrDefaultAsync(x => x.Id == request.StaffId && !x.DelFg);
            if (staff == null)
            {
                return Result<SalaryPayoutDetailResponseModel>.NotFoundError(
                    "{0} is not found.".Format("Staff"));
            }

            (DateOnly monthStart, DateOnly monthEnd) = GetPayrollMonth(request.Year, request.Month);
            StaffPayroll? existingPayroll = await _context.StaffPayrolls
                .FirstOrDefaultAsync(x => !x.DelFg
                    && x.StaffId == staff.Id
                    && x.PayrollMonth == monthStart);

            // Checked before computing so a paid month can never be overwritten.
            if (existingPayroll is { PaymentStatus: "PAID" })
            {
                return Result<SalaryPayoutDetailResponseModel>.ValidationError(
                    "ဤလစာကို ထုတ်ပေးပြီးဖြစ်၍ ပြန်လည်တွက်ချက်၍ မရပါ။");
            }

            StaffPayrollComputation computation = await ComputeForStaffAsync(staff, monthStart, monthEnd);
            // Without a base salary there is nothing to store; this failure is what
            // CalculateAllAsync counts under NoSalaryCount.
            if (!computation.HasJobHistory)
            {
                return Result<SalaryPayoutDetailResponseModel>.ValidationError(
                    "ဤဝန်ထမ်းအတွက် ယခုလ လစာ မသတ်မှတ်ရသေးပါ။ 'လစာ စီမံခြင်း' တွင် လစာ သတ်မှတ်ပြီးမှ တွက်ချက်ပါ။");
            }

            // Captured before ??= replaces the null, since it decides between AddAsync and Update
            // below.
            bool isNew = existingPayroll == null;
            // A new row gets its key fields and CreatedDate here; an existing row keeps its own.
            existingPayroll ??= new StaffPayroll
            {
                StaffId = staff.Id,
                PayrollMonth = monthStart,
                CreatedDate = _baseService.CurrentMyanmarDateTime,
                DelFg = false
            };

            // Every amount is overwritten from the fresh computation, so a recalculation fully
            // replaces the previous figures.
            existingPayroll.BaseSalary = computation.BaseSalaryUsed;
            existingPayroll.TotalAbsentDays = computation.TotalAbsentDays;
            existingPayroll.AttendanceBonus = computation.AttendanceBonus;
            // Null when no bonus rule exists for the month.
            existingPayroll.AttendanceBonusSettingId = computation.AttendanceBonusSettingId;
            existingPayroll.TotalBenefits = computation.TotalBenefits;
            existingPayroll.TotalDeductions = computation.TotalDeductions;
            existingPayroll.AdvanceDeduction = computation.AdvanceDeduction;
            existingPayroll.NetPayable = computation.NetPayable;
            // PayOutAsync requires exactly this status before it will pay.
            existingPayroll.PaymentStatus = "CALCULATED";

            if (isNew)
            {
                await _context.StaffPayrolls.AddAsync(existingPayroll);
            }
            else
            {
                // Only updates get a ModifiedDate; new rows carry only CreatedDate.
                existingPayroll.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                _context.StaffPayrolls.Update(existingPayroll);
            }

            // Each call saves on its own, so in CalculateAllAsync each staff's row is committed as
            // soon as it is processed.
            await _context.SaveChangesAsync();

            // Built from the row just saved, so the response shows the stored figures.
            return Result<SalaryPayoutDetailResponseModel>.Success(
                BuildDetailResponse(staff, computation, monthStart, existingPayroll),
                "လစာ တွက်ချက်မှု အောင်မြင်ပါသည်။");
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Runs CalculateAsync for every non-deleted staff not already PAID for the month, in StaffCode
    /// order, and tallies the outcomes as already paid, newly calculated, recalculated or failed
    /// (NoSalaryCount). No transaction wraps the loop, so rows saved before an exception stay
    /// saved.
    /// </summary>
    public async Task<Result<SalaryPayoutCalculateAllResponseModel>> CalculateAllAsync(
        SalaryPayoutMonthRequestModel request)
    {
        try
        {
            (DateOnly monthStart, _) = GetPayrollMonth(request.Year, request.Month);

            // The month's payroll statuses keyed by StaffId, then every
            // staff that has not been paid yet for this month.
            var existingRows = await _context.StaffPayrolls
                .Where(x => !x.DelFg
                    && x.PayrollMonth == monthStart)
                .Select(x => new { x.StaffId, x.PaymentStatus })
                .ToListAsync();

            // If a staff has several rows for the month, the first one returned supplies the
            // status.
            Dictionary<int, string> paymentStatusByStaffId = existingRows
                .GroupBy(x => x.StaffId)
                .ToDictionary(g => g.Key, g => g.First().PaymentStatus);

            // PAID staff are left out of the loop and only counted.
            List<int> alreadyPaidStaffIds = paymentStatusByStaffId
                .Where(x => x.Value == "PAID")
                .Select(x => x.Key)
                .ToList();

            // Holds every non-deleted, unpaid staff id whether or not job history exists; those
            // without it are rejected by CalculateAsync and counted below.
            List<int> jobHistoryStaffIds = await _context.Staff
                .Where(x => !x.DelFg && !alreadyPaidStaffIds.Contains(x.Id))
                .OrderBy(x => x.StaffCode)
                .Select(x => x.Id)
                .ToListAsync();

            SalaryPayoutCalculateAllResponseModel aggregate = new()
            {
                AlreadyPaidCount = alreadyPaidStaffIds.Count
            };

            foreach (int staffId in jobHistoryStaffIds)
            {
                // Read before CalculateAsync overwrites the row below.
                bool wasAlreadyCalculated = paymentStatusByStaffId.TryGetValue(staffId, out string? status)
                    && status == "CALCULATED";

                // Reuses the single-staff path, so each staff is reloaded, recomputed and saved
                // one at a time.
                Result<SalaryPayoutDetailResponseModel> result = await CalculateAsync(
                    new SalaryPayoutStaffRequestModel
                    {
                        StaffId = staffId,
                        Year = request.Year,
                        Month = request.Month
                    });

                // Any validation or not-found result lands here; with paid staff excluded up
                // front, missing job history is the usual cause.
                if (!result.IsSuccess)
                {
                    aggregate.NoSalaryCount++;
                    continue;
                }

                // A staff whose earlier row was CALCULATED counts as recalculated; no row, or any
                // other status, counts as newly calculated.
                if (wasAlreadyCalculated)
                {
                    aggregate.RecalculatedCount++;
                }
                else
                {
                    aggregate.CalculatedCount++;
                }
            }

            return Result<SalaryPayoutCalculateAllResponseModel>.Success(
                aggregate,
                "လစာ တွက်ချက်မှု အောင်မြင်ပါသည်။");
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Marks a CALCULATED payroll PAID and settles what it was calculated from, inside one database
    /// transaction. It recomputes first and refuses if NetPayable no longer matches the stored row.
    /// After settling it checks that the settled benefit, deduction and advance totals equal the
    /// stored ones, throwing if they do not.
    /// </summary>
    public async Task<Result<SalaryPayoutDetailResponseModel>> PayOutAsync(
        SalaryPayoutStaffRequestModel request)
    {
        try
        {
            Staff? staff = await _context.Staff
                .FirstOrDefaultAsync(x => x.Id == request.StaffId && !x.DelFg);
            if (staff == null)
            {
                return Result<SalaryPayoutDetailResponseModel>.NotFoundError(
                    "{0} is not found.".Format("Staff"));
            }

            (DateOnly monthStart, DateOnly monthEnd) = GetPayrollMonth(request.Year, request.Month);
            StaffPayroll? existingPayroll = await _context.StaffPayrolls
                .FirstOrDefaultAsync(x => !x.DelFg
                    && x.StaffId == staff.Id
                    && x.PayrollMonth == monthStart);

            // Rejects both a missing row and any status other than CALCULATED, including PAID, so
            // this method never pays the same month twice.
            if (existingPayroll is not { PaymentStatus: "CALCULATED" })
            {
                return Result<SalaryPayoutDetailResponseModel>.ValidationError(
                    "ဤဝန်ထမ်းအတွက် ယခုလစာကို အရင်ဆုံး 'တွက်ချက်မည်' ဖြင့် တွက်ချက်ပြီးမှ ထုတ်ပေးနိုင်ပါသည်။");
            }

            // One timestamp serves PaidDate, ModifiedDate and every repayment row so they match
            // exactly.
            DateTime paidDate = _baseService.CurrentMyanmarDateTime;

            // payout is irreversible once it flips StaffPayroll
            // to PAID and starts settling individual StaffBenefit/
            // StaffDeduction rows (to a PAID payroll) - settled rows
            // stop feeding CalculateAsync's own ComputeForStaffAsync
            // ever again (which only counts unsettled rows), so a
            // follow-up CalculateAsync/CalculateAllAsync never
            // double-counts what this month's payout already settled.
            var transaction = await _context.Database.BeginTransactionAsync();
            // The finally disposes the transaction on every exit; disposing it uncommitted, on the
            // early return or an exception, rolls back what this context wrote inside it.
            try
            {
                // Computed before the status flips to PAID, so this month is not yet in the
                // paid-month set and its own benefit and deduction rows still route to it.
                StaffPayrollComputation freshComputation = await ComputeForStaffAsync(staff, monthStart, monthEnd);
                // Any change since calculation that moves NetPayable, such as new attendance marks
                // or a new benefit, sends the user back to recalculate; nothing has been written
                // at this point.
                if (freshComputation.NetPayable != existingPayroll.NetPayable)
                {
                    return Result<SalaryPayoutDetailResponseModel>.ValidationError(
                        "လစာအချက်အလက်များ ပြောင်းလဲသွားပါသည်။ 'တွက်ချက်မည်' ကို ပြန်လုပ်ပြီးမှ ထုတ်ပေးပါ။");
                }

                // Saved first; the settlement steps below then link their rows to this payroll's
                // Id.
                existingPayroll.PaymentStatus = "PAID";
                existingPayroll.PaidDate = paidDate;
                existingPayroll.ModifiedDate = paidDate;
                _context.StaffPayrolls.Update(existingPayroll);
                await _context.SaveChangesAsync();

                // Settles exactly the benefit and deduction ids the fresh computation summed, not
                // whatever happens to be unsettled at this moment.
                Result<StaffBenefitDeductionSettleForPayrollResponseModel> settleResult =
                    await _staffBenefitDeductionService.SettleForPayrollAsync(
                        staff.Id,
                        existingPayroll.Id,
                        freshComputation.BenefitIds,
                        freshComputation.DeductionIds);

                // A failed or empty settlement result throws, leaving the transaction uncommitted.
                if (!settleResult.IsSuccess || settleResult.Data == null)
                {
                    throw new InvalidOperationException(
                        $"Failed to settle staff_benefit/staff_deduction rows for payroll {existingPayroll.Id}: {settleResult.Message}");
                }

                // Returns the advance total for this payroll, including repayments booked on it
                // earlier.
                decimal totalDeductedFromAdvance = await SettleSalaryAdvancesForPayrollAsync(
                    staff.Id, existingPayroll.Id, monthEnd, paidDate, _context);

                // Compares settled totals with the amounts frozen on the payroll row; e.g. a
                // stored AdvanceDeduction of 20000 against 25000 actually repaid throws before
                // commit.
                if (settleResult.Data.TotalBenefitsSettled != existingPayroll.TotalBenefits
                    || settleResult.Data.TotalDeductionsSettled != existingPayroll.TotalDeductions
                    || totalDeductedFromAdvance != existingPayroll.AdvanceDeduction)
                {
                    throw new InvalidOperationException(
                        $"Settlement totals for payroll {existingPayroll.Id} did not reconcile against the frozen "
                        + "staff_payroll amounts (benefit/deduction/advance rows changed mid-flight) - rolling back.");
                }

                // Reached only after every reconciliation check has passed.
                await transaction.CommitAsync();

                // Recomputed after commit only for the response's live-only fields; the amounts
                // shown come from the now-PAID row.
                StaffPayrollComputation computation = await ComputeForStaffAsync(staff, monthStart, monthEnd);
                SalaryPayoutDetailResponseModel detail =
                    BuildDetailResponse(staff, computation, monthStart, existingPayroll);
                return Result<SalaryPayoutDetailResponseModel>.Success(detail, "လစာ ထုတ်ပေးပြီးပါပြီ။");
            }
            finally
            {
                if (transaction != null)
                {
                    await transaction.DisposeAsync();
                }
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Month 4 gives the 1st and, one month forward and one day back, the 30th; month 2 of a leap
    /// year ends on the 29th. An out-of-range month makes the DateOnly constructor throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    private static (DateOnly monthStart, DateOnly monthEnd) GetPayrollMonth(int year, int month)
    {
        DateOnly monthStart = new(year, month, 1);
        return (monthStart, monthStart.AddMonths(1).AddDays(-1));
    }

    /// <summary>
    /// No row: calculate only if history exists, no payout. CALCULATED row: payout allowed, plus
    /// calculate if history exists. PAID row: neither.
    /// </summary>
    private static (bool canCalculate, bool canPayOut) ComputeActionFlags(
        bool hasJobHistory, StaffPayroll? existingPayroll)
    {
        bool isPaid = existingPayroll?.PaymentStatus == "PAID";
        bool canCalculate = hasJobHistory && !isPaid;
        bool canPayOut = existingPayroll?.PaymentStatus == "CALCULATED";
        return (canCalculate, canPayOut);
    }

    /// <summary>
    /// Gathers all inputs for one staff and month with per-staff queries and returns every figure
    /// the detail view and the payout checks need. Without job history it returns early with only
    /// the advance and rule figures, leaving the salary, attendance and benefit fields at their
    /// defaults and NetPayable at 0.
    /// </summary>
    private async Task<StaffPayrollComputation> ComputeForStaffAsync(
        Staff staff, DateOnly monthStart, DateOnly monthEnd)
    {
        // Same selection rule as the list: the overlapping history with the latest
        // EffectiveStartDate.
        StaffJobHistory? jobHistory = await _context.StaffJobHistories
            .Where(x => !x.DelFg
                && x.StaffId == staff.Id
                && x.EffectiveStartDate <= monthEnd
                && (x.EffectiveEndDate == null || x.EffectiveEndDate >= monthStart))
            .OrderByDescending(x => x.EffectiveStartDate)
            .FirstOrDefaultAsync();

        int calendarDaysInMonth = monthEnd.Day;

        // Advance figures are computed even without job history so both
        // result shapes below carry them.
        List<int> staffIdList = new List<int> { staff.Id };
        // Includes settled advances, so their repayments this month still count toward
        // AdvanceOwed.
        List<StaffSalaryAdvance> advances = await GetAdvancesForMonthAsync(staffIdList, monthEnd);
        Dictionary<int, decimal> repaidFromMonth = await GetRepaidFromMonthAsync(advances, monthStart);
        // e.g. an advance with 40000 remaining and 20000 repaid on this and later months' payrolls
        // was owed 60000 at month start.
        decimal advanceOwed = advances.Sum(a => GetAdvanceOwedAtMonthStart(a, repaidFromMonth));
        // A repayment already booked on this month's payroll (ProcessMonthlyAdvanceDeduction) is
        // that advance's deduction for the month.
        Dictionary<int, decimal> bookedThisMonth = await GetRepaidFromMonthAsync(advances, monthStart, thisMonthOnly: true);
        // Per advance, the amount booked on this month's payroll if any, otherwise the capped
        // monthly amount; 15000 booked on one advance plus a fresh advance at 10000 a month with
        // 50000 left gives 25000.
        decimal advanceDeduction = advances.Sum(a => bookedThisMonth.TryGetValue(a.Id, out decimal booked) ? booked : GetAdvanceDeduction(a));

        AttendanceBonusSettingResponseModel? bonusSetting =
            await _attendanceBonusSettingService.GetRuleForMonthAsync(monthStart.Year, monthStart.Month);
        // Needed by both result shapes, so it is read before the job-history check.
        int allowedAbsentDays = GetAllowedAbsentDays(bonusSetting);

        if (jobHistory == null)
        {
            return new StaffPayrollComputation
            {
                HasJobHistory = false,
                CalendarDaysInMonth = calendarDaysInMonth,
                AllowedAbsentDays = allowedAbsentDays,
                AdvanceOwed = advanceOwed,
                AdvanceDeduction = advanceDeduction
            };
        }

        // e.g. joining on the 10th of a 30-day month gives 21 remaining days.
        int? proratedRemainingDays = GetProratedRemainingDays(staff.JoinDate, monthStart, calendarDaysInMonth);

        // Only days from the staff's joining date onward are counted.
        var attendanceRows = await _context.StaffAttendances
            .Where(x => !x.DelFg
                && x.StaffId == staff.Id
                && x.AttendanceDate >= monthStart
                && x.AttendanceDate <= monthEnd
                && x.AttendanceDate >= staff.JoinDate)
            .Select(x => new { x.AttendanceDate, x.Status })
            .ToListAsync();

        // MarkedDays counts PRESENT and ABSENT rows; AbsentDays counts only ABSENT.
        AttendanceCounts attendance = CountAttendance(attendanceRows.Select(x => x.Status));

        // Today's date decides which days are past, and so missing if unmarked, and which are
        // still to come.
        DateTime now = _baseService.CurrentMyanmarDateTime;
        (int expectedAttendanceDays, List<DateOnly> missingAttendanceDates, int remainingAttendanceDays) =
            GetAttendanceCompleteness(
                staff.JoinDate, monthStart, monthEnd, DateOnly.FromDateTime(now),
                attendanceRows.Select(x => x.AttendanceDate).ToHashSet());

        IQueryable<StaffBenefit> benefitsQuery = _context.StaffBenefits
            .Where(x => !x.DelFg
                && x.StaffId == staff.Id
                && !x.IsSettled
                && x.PayoutFrequency == "MONTHLY_CLEARING");
        // Loaded in full and filtered in memory below.
        List<StaffBenefit> unsettledBenefits = await benefitsQuery.ToListAsync();

        // Every month this staff has been PAID for, so benefits and deductions belonging to a paid
        // month roll into the next unpaid one.
        Dictionary<int, HashSet<DateOnly>> paidMonthsByStaffId = await GetPaidMonthsAsync(staffIdList);

        // SettlesIn cannot be translated to SQL, so rows are filtered
        // after loading.
        List<StaffBenefit> benefits = unsettledBenefits
            .Where(x => SettlesIn(x.StaffId, x.EntryDate, x.TargetMonth, monthStart, paidMonthsByStaffId))
            .ToList();

        decimal totalBenefits = benefits.Sum(x => x.Amount);
        // A row counts as carried when its own month differs from this one because it was routed
        // forward past paid months; e.g. a benefit targeted at an earlier, already paid month is
        // counted here.
        decimal carriedBenefits = benefits.Where(x => GetEntryMonth(x.EntryDate, x.TargetMonth) != monthStart).Sum(x => x.Amount);

        IQueryable<StaffDeduction> deductionsQuery = _context.StaffDeductions
            .Where(x => !x.DelFg
                && x.StaffId == staff.Id
                && !x.IsSettled
                && x.PayoutFrequency == "MONTHLY_CLEARING");
        List<StaffDeduction> deductions = (await deductionsQuery.ToListAsync())
            .Where(x => SettlesIn(x.StaffId, x.EntryDate, x.TargetMonth, monthStart, paidMonthsByStaffId))
            .ToList();

        decimal totalDeductions = deductions.Sum(x => x.Amount);
        decimal carriedDeductions = deductions.Where(x => GetEntryMonth(x.EntryDate, x.TargetMonth) != monthStart).Sum(x => x.Amount);

        // The absence deduction is based on the unprorated salary, while the base paid may be
        // prorated.
        PayoutAmounts amounts = ComputeAmounts(
            jobHistory.BaseSalary,
            calendarDaysInMonth,
            proratedRemainingDays,
            attendance.MarkedDays,
            attendance.AbsentDays,
            allowedAbsentDays,
            bonusSetting?.BonusAmount ?? 0m,
            totalBenefits,
            totalDeductions,
            advanceDeduction);

        // BenefitIds and DeductionIds record exactly which rows made up the totals, so payout
        // settles that same set.
        return new StaffPayrollComputation
        {
            HasJobHistory = true,
            CalendarDaysInMonth = calendarDaysInMonth,
            RawBaseSalary = jobHistory.BaseSalary,
            IsProrated = proratedRemainingDays.HasValue,
            ProratedRemainingDays = proratedRemainingDays,
            BaseSalaryUsed = amounts.BaseSalaryUsed,
            TotalAbsentDays = attendance.AbsentDays,
            MarkedAttendanceDays = attendance.MarkedDays,
            ExpectedAttendanceDays = expectedAttendanceDays,
            MissingAttendanceDates = missingAttendanceDates,
            RemainingAttendanceDays = remainingAttendanceDays,
            AllowedAbsentDays = allowedAbsentDays,
            AttendanceBonus = amounts.AttendanceBonus,
            AbsenceDeduction = amounts.AbsenceDeduction,
            AttendanceBonusSettingId = bonusSetting?.Id,
            TotalBenefits = totalBenefits,
            TotalDeductions = totalDeductions,
            CarriedBenefits = carriedBenefits,
            CarriedDeductions = carriedDeductions,
            BenefitIds = benefits.Select(x => x.Id).ToList(),
            DeductionIds = deductions.Select(x => x.Id).ToList(),
            AdvanceOwed = advanceOwed,
            AdvanceDeduction = advanceDeduction,
            NetPayable = amounts.NetPayable
        };
    }

    /// <summary>
    /// Merges a fresh computation with a stored payroll: when a row exists, every amount it stores
    /// is shown from it, while attendance completeness, proration details, carried amounts and
    /// AdvanceOwed always come from the computation.
    /// </summary>
    private static SalaryPayoutDetailResponseModel BuildDetailResponse(
        Staff staff,
        StaffPayrollComputation computation,
        DateOnly monthStart,
        StaffPayroll? existingPayroll)
    {
        bool hasStoredPayroll = existingPayroll != null;
        (bool canCalculate, bool canPayOut) = ComputeActionFlags(computation.HasJobHistory, existingPayroll);

        // hasStoredPayroll guarantees existingPayroll is non-null on each stored read.
        decimal baseSalaryUsed = hasStoredPayroll ? existingPayroll!.BaseSalary : computation.BaseSalaryUsed;
        int totalAbsentDays = hasStoredPayroll ? existingPayroll!.TotalAbsentDays : computation.TotalAbsentDays;
        decimal attendanceBonus = hasStoredPayroll ? existingPayroll!.AttendanceBonus : computation.AttendanceBonus;
        int? attendanceBonusSettingId = hasStoredPayroll ? existingPayroll!.AttendanceBonusSettingId : computation.AttendanceBonusSettingId;
        decimal totalBenefits = hasStoredPayroll ? existingPayroll!.TotalBenefits : computation.TotalBenefits;
        decimal totalDeductions = hasStoredPayroll ? existingPayroll!.TotalDeductions : computation.TotalDeductions;
        decimal advanceDeduction = hasStoredPayroll ? existingPayroll!.AdvanceDeduction : computation.AdvanceDeduction;
        decimal netPayable = hasStoredPayroll ? existingPayroll!.NetPayable : computation.NetPayable;
        // AbsenceDeduction is not stored, so for a stored row it is recovered as the remainder:
        // base 300000 + bonus 0 + benefits 5000 - deductions 2000 - advance 10000 - net 273000
        // leaves 20000.
        decimal absenceDeduction = hasStoredPayroll
            ? baseSalaryUsed + attendanceBonus + totalBenefits - totalDeductions - advanceDeduction - netPayable
            : computation.AbsenceDeduction;

        // PaymentStatus falls back to PENDING when no row exists, as in the list.
        return new SalaryPayoutDetailResponseModel
        {
            StaffId = staff.Id,
            StaffCode = staff.StaffCode,
            StaffName = staff.Name ?? staff.StaffCode,
            Position = staff.Position,
            PayrollMonth = monthStart,
            CalendarDaysInMonth = computation.CalendarDaysInMonth,
            HasJobHistory = computation.HasJobHistory,
            RawBaseSalary = computation.RawBaseSalary,
            IsProrated = computation.IsProrated,
            ProratedRemainingDays = computation.ProratedRemainingDays,
            BaseSalaryUsed = baseSalaryUsed,
            TotalAbsentDays = totalAbsentDays,
            MarkedAttendanceDays = computation.MarkedAttendanceDays,
            ExpectedAttendanceDays = computation.ExpectedAttendanceDays,
            MissingAttendanceDates = computation.MissingAttendanceDates,
            RemainingAttendanceDays = computation.RemainingAttendanceDays,
            AllowedAbsentDays = computation.AllowedAbsentDays,
            AttendanceBonusApplied = attendanceBonus > 0,
            AttendanceBonus = attendanceBonus,
            AbsenceDeduction = absenceDeduction,
            AttendanceBonusSettingId = attendanceBonusSettingId,
            TotalBenefits = totalBenefits,
            TotalDeductions = totalDeductions,
            AdvanceOwed = computation.AdvanceOwed,
            CarriedBenefits = computation.CarriedBenefits,
            CarriedDeductions = computation.CarriedDeductions,
            AdvanceDeduction = advanceDeduction,
            NetPayable = netPayable,
            PaymentStatus = existingPayroll?.PaymentStatus ?? "PENDING",
            PaidDate = existingPayroll?.PaidDate,
            CanCalculate = canCalculate,
            CanPayOut = canPayOut
        };
    }

    /// <summary>
    /// Pro-rating trigger: only a staff whose joining date falls inside
    /// this exact (month, year) after the 1st qualifies - any other month
    /// returns null (paid in full).
    /// </summary>
    private static int? GetProratedRemainingDays(DateOnly joinDate, DateOnly monthStart, int calendarDaysInMonth)
    {
        // Year and month must both match; joining on the 1st counts as a full month.
        bool joinedThisMonth = joinDate.Year == monthStart.Year && joinDate.Month == monthStart.Month;
        if (!joinedThisMonth || joinDate.Day <= 1)
        {
            return null;
        }

        // Counts the joining day itself: joining on the 10th of a 31-day month gives 31 - 10 + 1 =
        // 22 days.
        return calendarDaysInMonth - joinDate.Day + 1;
    }

    /// <summary>
    /// Returns the first of the month a benefit or deduction belongs to: a TargetMonth in yyyy-MM
    /// form wins, and a blank or unparsable value falls back to the month of EntryDate.
    /// </summary>
    private static DateOnly GetEntryMonth(DateOnly entryDate, string? targetMonth)
    {
        if (!string.IsNullOrWhiteSpace(targetMonth)
            && DateOnly.TryParseExact(targetMonth, "yyyy-MM", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateOnly parsed))
        {
            // Set to the 1st so it compares directly with monthStart and the stored PayrollMonth
            // values.
            return new DateOnly(parsed.Year, parsed.Month, 1);
        }

        return new DateOnly(entryDate.Year, entryDate.Month, 1);
    }

    /// <summary>
    /// Steps forward one month at a time while that month is already paid; e.g. entry month M with
    /// M and M+1 paid settles in M+2. A null set means nothing is paid, so the entry month comes
    /// back unchanged.
    /// </summary>
    private static DateOnly GetSettlementMonth(DateOnly entryMonth, HashSet<DateOnly>? paidMonths)
    {
        DateOnly current = entryMonth;
        while (paidMonths != null && paidMonths.Contains(current))
        {
            current = current.AddMonths(1);
        }

        return current;
    }

    /// <summary>
    /// True only when the row's routed settlement month is exactly the month being computed; rows
    /// routed to any other month are excluded.
    /// </summary>
    private static bool SettlesIn(int staffId, DateOnly entryDate, string? targetMonth, DateOnly monthStart, Dictionary<int, HashSet<DateOnly>> paidMonthsByStaffId)
    {
        // A staff with no paid months leaves staffPaidMonths null, which GetSettlementMonth treats
        // as nothing paid.
        paidMonthsByStaffId.TryGetValue(staffId, out HashSet<DateOnly>? staffPaidMonths);
        return GetSettlementMonth(GetEntryMonth(entryDate, targetMonth), staffPaidMonths) == monthStart;
    }

    /// <summary>
    /// Every month each staff already has a PAID payroll row for -
    /// the set GetSettlementMonth skips past when routing a row to its
    /// real carryover month instead of trusting its own EntryDate month.
    /// </summary>
    private async Task<Dictionary<int, HashSet<DateOnly>>> GetPaidMonthsAsync(IReadOnlyCollection<int> staffIds)
    {
        // Only PAID rows count; CALCULATED months do not push entries forward.
        var paidRows = await _context.StaffPayrolls
            .Where(x => !x.DelFg && staffIds.Contains(x.StaffId) && x.PaymentStatus == "PAID")
            .Select(x => new { x.StaffId, x.PayrollMonth })
            .ToListAsync();

        // Staff without any paid payroll get no key, which SettlesIn handles.
        return paidRows
            .GroupBy(x => x.StaffId)
            .ToDictionary(g => g.Key, g => g.Select(x => x.PayrollMonth).ToHashSet());
    }

    /// <summary>
    /// Every advance taken on or before the payout month's end for
    /// these staff.
    /// </summary>
    private async Task<List<StaffSalaryAdvance>> GetAdvancesForMonthAsync(
        IReadOnlyCollection<int> staffIds, DateOnly monthEnd)
    {
        // No IsSettled filter: fully repaid advances are returned too, and the callers handle
        // them.
        return await _context.StaffSalaryAdvances
            .Where(x => !x.DelFg
                && staffIds.Contains(x.StaffId)
                && x.AdvanceDate <= monthEnd)
            .ToListAsync();
    }

    /// <summary>
    /// What each eligible advance's remaining balance was at the
    /// START of this payout month (before this month's own
    /// repayment) - derived, not stored: add back every repayment
    /// row from this month onward for that advance. One batch query
    /// for the whole page instead of one per staff row. thisMonthOnly leaves out later months.
    /// </summary>
    private async Task<Dictionary<int, decimal>> GetRepaidFromMonthAsync(
        List<StaffSalaryAdvance> advances, DateOnly monthStart, bool thisMonthOnly = false)
    {
        // Skips the query when there are no advances; callers then find no key and treat every
        // advance as 0 repaid.
        if (advances.Count == 0)
        {
            return new Dictionary<int, decimal>();
        }

        List<int> advanceIds = advances.Select(a => a.Id).ToList();
        // Repayments are placed in a month through the payroll they belong to, via the join, not
        // by RepaymentDate.
        var repaymentsQuery =
            _context.StaffAdvanceRepayments
                .Join(
                    _context.StaffPayrolls,
                    r => r.PayrollId,
                    p => p.Id,
                    (r, p) => new { r, p })
                .Where(x => !x.r.DelFg
                    && advanceIds.Contains(x.r.AdvanceId)
                    && x.p.PayrollMonth >= monthStart
                    && (!thisMonthOnly || x.p.PayrollMonth == monthStart));

        var repaidThisMonthAndLater = await repaymentsQuery
            .Select(x => new { x.r.AdvanceId, x.r.Amount })
            .ToListAsync();

        // Summed per advance id; advances with no matching repayment get no key.
        return repaidThisMonthAndLater
            .GroupBy(x => x.AdvanceId)
            .ToDictionary(g => g.Key, g => g.Sum(x => x.Amount));
    }

    private static decimal GetAdvanceOwedAtMonthStart(StaffSalaryAdvance advance, Dictionary<int, decimal> repaidFromMonth)
    {
        // A missing key means nothing was repaid from this month on.
        decimal repaidAfterAndIncludingThisMonth = repaidFromMonth.TryGetValue(advance.Id, out decimal repaid) ? repaid : 0m;
        return advance.RemainingAmount + repaidAfterAndIncludingThisMonth;
    }

    /// <summary>
    /// Used by the list path, and in ComputeForStaffAsync for advances with nothing booked this
    /// month.
    /// </summary>
    private static decimal GetAdvanceDeduction(StaffSalaryAdvance advance)
    {
        // Clamped to whatever balance actually remained - an advance
        // that was already fully repaid never deducts.
        return advance.IsSettled ? 0m : Math.Min(advance.MonthlyRepaymentAmount, advance.RemainingAmount);
    }

    // "no bonus ruleset configured at all" (null) means
    // NO allowance for anyone - every absent day is deducted -
    // rather than granting one free absence by default for an
    // unconfigured month.
    private static int GetAllowedAbsentDays(AttendanceBonusSettingResponseModel? bonusSetting)
    {
        // With a rule present, its own AllowedAbsentDays applies.
        return bonusSetting?.AllowedAbsentDays ?? 0;
    }

    // Dates after today count as remaining, not missing, so a month
    // still in progress never reports days that have not happened yet.
    private static (int expectedAttendanceDays, List<DateOnly> missingDates, int remainingAttendanceDays) GetAttendanceCompleteness(
        DateOnly joinDate,
        DateOnly monthStart,
        DateOnly monthEnd,
        DateOnly today,
        HashSet<DateOnly> markedDates)
    {
        // Counting starts at the later of joining date and month start; e.g. joining on the 10th
        // of a 30-day month, today the 20th, marks on the 10th to 15th: 21 expected, 10 remaining,
        // 5 missing.
        DateOnly rangeStartDate = joinDate > monthStart ? joinDate : monthStart;
        // A joining date after month end means no days are expected at all.
        if (rangeStartDate > monthEnd)
        {
            return (0, new List<DateOnly>(), 0);
        }

        List<DateOnly> missingDates = new();
        int remainingAttendanceDays = 0;
        for (DateOnly date = rangeStartDate; date <= monthEnd; date = date.AddDays(1))
        {
            if (date > today)
            {
                remainingAttendanceDays++;
                continue;
            }

            if (!markedDates.Contains(date))
            {
                missingDates.Add(date);
            }
        }

        // Counts every day from the range start to month end, past and future alike.
        int expectedAttendanceDays = monthEnd.DayNumber - rangeStartDate.DayNumber + 1;
        return (expectedAttendanceDays, missingDates, remainingAttendanceDays);
    }

    /// <summary>
    /// Statuses other than PRESENT and ABSENT count toward neither total, so such days earn no
    /// bonus credit and cause no deduction.
    /// </summary>
    private static AttendanceCounts CountAttendance(IEnumerable<string> statuses)
    {
        int marked = 0;
        int absent = 0;
        foreach (string status in statuses)
        {
            if (status == "ABSENT")
            {
                absent++;
                marked++;
            }
            else if (status == "PRESENT")
            {
                marked++;
            }
        }

        return new AttendanceCounts(marked, absent);
    }

    /// <summary>
    /// Shared by the list and detail paths: prorate the base, then apply either the bonus or the
    /// absence deduction, then add benefits and subtract deductions and the advance, rounding each
    /// money figure to 2 decimals away from zero.
    /// </summary>
    private static PayoutAmounts ComputeAmounts(
        decimal rawBaseSalary,
        int calendarDaysInMonth,
        int? proratedRemainingDays,
        int markedAttendanceDays,
        int totalAbsentDays,
        int allowedAbsentDays,
        decimal bonusAmount,
        decimal totalBenefits,
        decimal totalDeductions,
        decimal advanceDeduction)
    {
        // e.g. 300000 raw for 21 of 30 days gives 210000; the calendarDaysInMonth check guards the
        // division.
        decimal baseSalaryUsed = proratedRemainingDays.HasValue && calendarDaysInMonth > 0
            ? Math.Round(
                rawBaseSalary * proratedRemainingDays.Value / calendarDaysInMonth,
                2,
                MidpointRounding.AwayFromZero)
            : rawBaseSalary;

        decimal attendanceBonus = 0m;
        decimal absenceDeduction = 0m;

        // The bonus needs at least one marked day, so a month with no attendance records earns no
        // bonus even with zero absences, and it gets no absence deduction either.
        if (markedAttendanceDays > 0 && totalAbsentDays <= allowedAbsentDays)
        {
            attendanceBonus = bonusAmount;
        }
        else if (totalAbsentDays > allowedAbsentDays && calendarDaysInMonth > 0)
        {
            // The daily rate uses the unprorated salary: 300000 over 30 days is 10000, so 3
            // absences with 1 allowed deducts 20000.
            decimal dailyRate = rawBaseSalary / calendarDaysInMonth;
            int deductibleDays = totalAbsentDays - allowedAbsentDays;
            absenceDeduction = Math.Round(dailyRate * deductibleDays, 2, MidpointRounding.AwayFromZero);
        }

        // The final sum is rounded once more; e.g. 209999.995 becomes 210000.00.
        decimal netPayable = Math.Round(
            baseSalaryUsed - absenceDeduction + attendanceBonus + totalBenefits - totalDeductions - advanceDeduction,
            2,
            MidpointRounding.AwayFromZero);

        return new PayoutAmounts(
            BaseSalaryUsed: baseSalaryUsed,
            AttendanceBonus: attendanceBonus,
            AbsenceDeduction: absenceDeduction,
            NetPayable: netPayable);
    }

    /// <summary>
    /// Result of ComputeAmounts; the list path reads only BaseSalaryUsed and NetPayable.
    /// </summary>
    private sealed record PayoutAmounts(
        decimal BaseSalaryUsed,
        decimal AttendanceBonus,
        decimal AbsenceDeduction,
        decimal NetPayable);

    /// <summary>
    /// Carries everything ComputeForStaffAsync found; the no-history shape fills only
    /// HasJobHistory, CalendarDaysInMonth, AllowedAbsentDays and the two advance figures.
    /// </summary>
    private sealed class StaffPayrollComputation
    {
        public bool HasJobHistory { get; set; }
        public int MarkedAttendanceDays { get; set; }
        public int ExpectedAttendanceDays { get; set; }
        public int RemainingAttendanceDays { get; set; }
        public int CalendarDaysInMonth { get; set; }
        public decimal RawBaseSalary { get; set; }
        public bool IsProrated { get; set; }
        /// <summary>
        /// Null unless the staff joined in the month after the 1st; IsProrated mirrors HasValue.
        /// </summary>
        public int? ProratedRemainingDays { get; set; }
        public decimal BaseSalaryUsed { get; set; }
        public int TotalAbsentDays { get; set; }
        public int AllowedAbsentDays { get; set; }
        public decimal AttendanceBonus { get; set; }
        public decimal AbsenceDeduction { get; set; }
        public int? AttendanceBonusSettingId { get; set; }
        public decimal TotalBenefits { get; set; }
        public decimal TotalDeductions { get; set; }
        public decimal CarriedBenefits { get; set; }
        public decimal CarriedDeductions { get; set; }
        public List<DateOnly> MissingAttendanceDates { get; set; } = new();
        /// <summary>
        /// Ids of the rows summed into TotalBenefits, handed to settlement at payout.
        /// </summary>
        public List<int> BenefitIds { get; set; } = new();
        public List<int> DeductionIds { get; set; } = new();
        public decimal AdvanceOwed { get; set; }
        public decimal AdvanceDeduction { get; set; }
        public decimal NetPayable { get; set; }
    }

    /// <summary>
    /// Writes one repayment per eligible unsettled advance against the payroll, lowers each balance
    /// and marks it settled at zero, then returns the full advance total for the payroll. Advances
    /// that already have a repayment on this payroll are excluded, so a second run for the same
    /// payroll adds nothing new.
    /// </summary>
    private static async Task<decimal> SettleSalaryAdvancesForPayrollAsync(
        int staffId,
        int payrollId,
        DateOnly monthEnd,
        DateTime paidDate,
        AppDbContext context)
    {
        // Repayments already booked on this payroll (ProcessMonthlyAdvanceDeduction) count toward
        // the total, and their advances are not repaid from it a second time.
        decimal bookedTotal = await context.StaffAdvanceRepayments
            .Where(r => r.PayrollId == payrollId && !r.DelFg)
            .SumAsync(r => r.Amount);

        // Only advances taken by month end, still unsettled, and not yet repaid from this payroll.
        List<StaffSalaryAdvance> unsettledAdvances = await context.StaffSalaryAdvances
            .Where(x => !x.DelFg
                && x.StaffId == staffId
                && !x.IsSettled
                && x.AdvanceDate <= monthEnd
                && !context.StaffAdvanceRepayments.Any(r => r.AdvanceId == x.Id && r.PayrollId == payrollId && !r.DelFg))
            .ToListAsync();

        // Nothing new to repay, so the amount already booked is the whole total.
        if (unsettledAdvances.Count == 0)
        {
            return bookedTotal;
        }

        // The repayment date is the date part of paidDate.
        DateOnly repaymentDate = DateOnly.FromDateTime(paidDate);
        List<StaffAdvanceRepayment> repayments = new();
        List<StaffSalaryAdvance> touchedAdvances = new();
        decimal totalDeducted = bookedTotal;

        foreach (StaffSalaryAdvance advance in unsettledAdvances)
        {
            // e.g. monthly 30000 against 12000 remaining repays 12000 and settles the advance.
            decimal deduction = Math.Min(advance.MonthlyRepaymentAmount, advance.RemainingAmount);
            // A zero or negative monthly amount or balance writes no repayment.
            if (deduction <= 0)
            {
                continue;
            }

            // Linking the repayment to the payroll is what later places it in this month for
            // GetRepaidFromMonthAsync.
            repayments.Add(new StaffAdvanceRepayment
            {
                AdvanceId = advance.Id,
                PayrollId = payrollId,
                Amount = deduction,
                RepaymentDate = repaymentDate,
                DelFg = false,
                CreatedDate = paidDate
            });

            advance.RemainingAmount -= deduction;
            advance.ModifiedDate = paidDate;
            // Clamped at 0 and flagged settled so the advance drops out of later settlement runs
            // and deducts 0 in GetAdvanceDeduction.
            if (advance.RemainingAmount <= 0)
            {
                advance.RemainingAmount = 0;
                advance.IsSettled = true;
            }

            touchedAdvances.Add(advance);
            totalDeducted += deduction;
        }

        // Saves only when something changed; with no new repayment, no save is issued.
        if (repayments.Count > 0)
        {
            await context.StaffAdvanceRepayments.AddRangeAsync(repayments);
            context.StaffSalaryAdvances.UpdateRange(touchedAdvances);
            await context.SaveChangesAsync();
        }

        // Booked plus new repayments, which PayOutAsync compares with the stored AdvanceDeduction.
        return totalDeducted;
    }

    /// <summary>
    /// MarkedDays counts PRESENT and ABSENT rows; AbsentDays counts ABSENT only.
    /// </summary>
    private sealed record AttendanceCounts(int MarkedDays, int AbsentDays)
    {
        /// <summary>
        /// Shared zero value for list rows whose staff have no attendance rows in range.
        /// </summary>
        public static readonly AttendanceCounts None = new(0, 0);
    }
}
