/*
 * Reads and saves staff attendance marks with EF Core. Three read paths build a paged weekly grid,
 * a monthly summary for every staff, and one staff's month of day cells. The weekly grid and the
 * monthly summary load the non-deleted rows in a date range and keep one row per staff and date,
 * the one with the latest ModifiedDate (or CreatedDate if that is null). Days before the staff's
 * JoinDate are dropped, and PRESENT and ABSENT marks are counted; the detail view counts from its
 * day cells, which apply the same rules. Each read asks IAttendanceBonusSettingService for the
 * month's rule and copies it into the rows. The batch write checks each entry, updates existing
 * rows or stages new ones by staff and date, then saves once.
 */
using Database.AppDbContextModels;
using Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;

namespace Domain.Features.StaffPayrollFeatures.StaffAttendanceFeatures
{
    public class StaffAttendanceService : IStaffAttendanceService
    {
        private readonly AppDbContext _context;
        private readonly IBaseService _baseService;
        private readonly IAttendanceBonusSettingService _attendanceBonusSettingService;
        /// <summary>
        /// The only statuses ValidateEntry accepts; Contains matches exactly, so "present" in lower
        /// case is rejected.
        /// </summary>
        private static readonly string[] ValidStatuses = ["PRESENT", "ABSENT"];

        public StaffAttendanceService(AppDbContext context, IBaseService baseService, IAttendanceBonusSettingService attendanceBonusSettingService)
        {
            _context = context;
            _baseService = baseService;
            _attendanceBonusSettingService = attendanceBonusSettingService;
        }

        /// <summary>
        /// The week range sets the Days cells, while PayrollYear and PayrollMonth set the totals,
        /// paid flag and rule, so the two periods need not overlap.
        /// </summary>
        public async Task<Result<PagingResponse<StaffAttendanceGridRowResponseModel>>> GetWeeklyGridAsync(
            StaffAttendanceGridRequestModel request)
        {
            try
            {
                // Equal start and end dates pass and give a one-day grid.
                if (request.WeekEnd < request.WeekStart)
                {
                    return Result<PagingResponse<StaffAttendanceGridRowResponseModel>>.ValidationError(
                        "ရက်စွဲအပိုင်းအခြား မမှန်ကန်ပါ။", null);
                }

                var pageSetting = request.PageSetting ?? new PageSettingModel();

                // Staff who join after WeekEnd are left out; staff who join mid-week are kept, and
                // their earlier days are flagged IsBeforeJoin.
                var staffQuery = _context.Staff
                    .Where(x => !x.DelFg && x.JoinDate <= request.WeekEnd)
                    .OrderBy(x => x.StaffCode)
                    .AsQueryable();

                // Search and Sort run before CountAsync, so TotalCount is the filtered count
                // across all pages, not the page size.
                staffQuery = staffQuery.Search(pageSetting, ["StaffCode", "Name"]);
                staffQuery = staffQuery.Sort(pageSetting);
                var totalCount = await staffQuery.CountAsync();

                // PageNo is treated as 1-based: PageNo 3 with PageSize 20 skips 40 staff and takes
                // the next 20.
                var staffList = await staffQuery
                    .Skip((pageSetting.PageNo - 1) * pageSetting.PageSize)
                    .Take(pageSetting.PageSize)
                    .ToListAsync();

                // An empty page still reports TotalCount, so a page number past the end shows how
                // many rows exist.
                if (staffList.Count == 0)
                {
                    return Result<PagingResponse<StaffAttendanceGridRowResponseModel>>.Success(
                        new PagingResponse<StaffAttendanceGridRowResponseModel> { DataList = new(), TotalCount = totalCount }, "Success");
                }

                var staffIds = staffList.Select(s => s.Id).ToList();

                // Covers all non-deleted staff, not just this page, because a supervisor may sit
                // on another page; a supervisor with no entry here shows as "-".
                var staffNameById = await _context.Staff
                    .Where(x => !x.DelFg)
                    .ToDictionaryAsync(s => s.Id, s => s.Name ?? s.StaffCode);

                var attendances = await _context.StaffAttendances
                    .Where(x => !x.DelFg
                             && staffIds.Contains(x.StaffId)
                             && x.AttendanceDate >= request.WeekStart
                             && x.AttendanceDate <= request.WeekEnd)
                    .ToListAsync();

                var attendanceByStaff = attendances
                    .GroupBy(x => x.StaffId)
                    .ToDictionary(g => g.Key, g => g.ToList());

                // The rule may be null; then the Applied fields stay null and BonusAmount falls
                // back to 0.
                var applicableRule = await _attendanceBonusSettingService.GetRuleForMonthAsync(
                    request.PayrollYear, request.PayrollMonth);

                // An out-of-range PayrollMonth or year makes the DateOnly constructor throw here.
                var monthStart = new DateOnly(request.PayrollYear, request.PayrollMonth, 1);
                // The last day of the month comes from the next month's first day minus one, for
                // example February 2024 gives 2024-02-29.
                var monthEnd = monthStart.AddMonths(1).AddDays(-1);

                var monthAttendances = await _context.StaffAttendances
                    .Where(x => !x.DelFg && staffIds.Contains(x.StaffId)
                             && x.AttendanceDate >= monthStart && x.AttendanceDate <= monthEnd)
                    .ToListAsync();

                var monthAttendanceByStaff = monthAttendances
                    .GroupBy(x => x.StaffId)
                    .ToDictionary(g => g.Key, g => g.ToList());

                // Payroll rows match only when PayrollMonth is stored as the first day of the
                // month and PaymentStatus is exactly "PAID".
                var paidStaffIds = (await _context.StaffPayrolls
                    .Where(x => !x.DelFg
                             && staffIds.Contains(x.StaffId)
                             && x.PayrollMonth == monthStart
                             && x.PaymentStatus == "PAID")
                    .Select(x => x.StaffId)
                    .ToListAsync()).ToHashSet();

                var weekDates = new List<DateOnly>();
                // Both ends are inclusive: a Monday-to-Sunday range gives 7 dates.
                for (var d = request.WeekStart; d <= request.WeekEnd; d = d.AddDays(1))
                {
                    weekDates.Add(d);
                }

                var data = new List<StaffAttendanceGridRowResponseModel>();

                foreach (var staff in staffList)
                {
                    // TryGetValue leaves the list null for staff with no rows in the week; the
                    // next line swaps in an empty list.
                    attendanceByStaff.TryGetValue(staff.Id, out var staffAttendances);
                    staffAttendances ??= new List<StaffAttendance>();

                    // When a date has more than one row, the most recently modified one wins.
                    var weekRowsByDate = staffAttendances
                        .GroupBy(x => x.AttendanceDate)
                        .ToDictionary(g => g.Key, g => g.OrderByDescending(x => x.ModifiedDate ?? x.CreatedDate).First());

                    // Status is null for days before JoinDate, even if a row exists, and for days
                    // with no mark.
                    var days = weekDates.Select(d => new StaffAttendanceDayCellResponseModel
                    {
                        AttendanceDate = d,
                        IsBeforeJoin = d < staff.JoinDate,
                        Status = d >= staff.JoinDate && weekRowsByDate.TryGetValue(d, out var att) ? att.Status : null
                    }).ToList();

                    monthAttendanceByStaff.TryGetValue(staff.Id, out var monthStaffAttendances);
                    monthStaffAttendances ??= new List<StaffAttendance>();

                    // Example: on the 5th there is an ABSENT row and a PRESENT row modified later,
                    // so the 5th counts once, as PRESENT.
                    var payableAttendances = monthStaffAttendances
                        .Where(x => x.AttendanceDate >= staff.JoinDate)
                        .GroupBy(x => x.AttendanceDate)
                        .Select(g => g.OrderByDescending(x => x.ModifiedDate ?? x.CreatedDate).First())
                        .ToList();

                    var totalPresentDays = payableAttendances.Count(x => x.Status == "PRESENT");
                    var totalAbsentDays = payableAttendances.Count(x => x.Status == "ABSENT");

                    // The supervisor comes only from this week's rows, using the latest dated row
                    // with a positive SupervisorId; with none, the row shows 0 and "-".
                    var supervisorId = staffAttendances.Where(x => x.SupervisorId > 0)
                        .OrderByDescending(x => x.AttendanceDate)
                        .Select(x => (int?)x.SupervisorId)
                        .FirstOrDefault();

                    // The grid row carries the rule's allowance and amount but no BonusEarned
                    // flag.
                    data.Add(new StaffAttendanceGridRowResponseModel
                    {
                        StaffId = staff.Id,
                        StaffCode = staff.StaffCode,
                        StaffName = staff.Name ?? staff.StaffCode,
                        SupervisorId = supervisorId ?? 0,
                        SupervisorName = supervisorId.HasValue && staffNameById.TryGetValue(supervisorId.Value, out var sn) ? sn : "-",
                        JoinDate = staff.JoinDate,
                        IsPayrollPaid = paidStaffIds.Contains(staff.Id),
                        Days = days,
                        TotalPresentDays = totalPresentDays,
                        TotalAbsentDays = totalAbsentDays,
                        AppliedRuleId = applicableRule?.Id,
                        AppliedRuleEffectiveMonth = applicableRule?.EffectiveMonth,
                        AllowedAbsentDaysForMonth = applicableRule?.AllowedAbsentDays,
                        BonusAmount = applicableRule?.BonusAmount ?? 0m
                    });
                }

                return Result<PagingResponse<StaffAttendanceGridRowResponseModel>>.Success(
                    new PagingResponse<StaffAttendanceGridRowResponseModel>
                    {
                        DataList = data,
                        TotalCount = totalCount
                    }, "Success");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Lists every non-deleted staff with no paging and no JoinDate filter. Staff who join
        /// after the month get zero counts and BonusEarned false.
        /// </summary>
        public async Task<Result<List<StaffAttendanceMonthlyPayrollRowResponseModel>>> GetMonthlyPayrollAsync(
            StaffAttendanceMonthlyPayrollRequestModel request)
        {
            try
            {
                var monthStart = new DateOnly(request.Year, request.Month, 1);
                var monthEnd = monthStart.AddMonths(1).AddDays(-1);

                var staffList = await _context.Staff
                    .Where(x => !x.DelFg)
                    .OrderBy(x => x.StaffCode)
                    .ToListAsync();

                if (staffList.Count == 0)
                {
                    return Result<List<StaffAttendanceMonthlyPayrollRowResponseModel>>.Success(new(), "Success");
                }

                // Loads every staff's rows for the month in one query and groups them in memory by
                // StaffId.
                var attendances = await _context.StaffAttendances
                    .Where(x => !x.DelFg && x.AttendanceDate >= monthStart && x.AttendanceDate <= monthEnd)
                    .ToListAsync();

                var attendanceByStaff = attendances
                    .GroupBy(x => x.StaffId)
                    .ToDictionary(g => g.Key, g => g.ToList());

                var applicableRule = await _attendanceBonusSettingService.GetRuleForMonthAsync(request.Year, request.Month);

                var data = new List<StaffAttendanceMonthlyPayrollRowResponseModel>();

                foreach (var staff in staffList)
                {
                    attendanceByStaff.TryGetValue(staff.Id, out var staffAttendances);
                    staffAttendances ??= new List<StaffAttendance>();

                    // Same dedupe and join-date filter as the weekly totals, so the two views give
                    // the same counts for one month.
                    var payableAttendances = staffAttendances
                        .Where(x => x.AttendanceDate >= staff.JoinDate)
                        .GroupBy(x => x.AttendanceDate)
                        .Select(g => g.OrderByDescending(x => x.ModifiedDate ?? x.CreatedDate).First())
                        .ToList();

                    var totalPresentDays = payableAttendances.Count(x => x.Status == "PRESENT");
                    var totalAbsentDays = payableAttendances.Count(x => x.Status == "ABSENT");

                    data.Add(new StaffAttendanceMonthlyPayrollRowResponseModel
                    {
                        StaffId = staff.Id,
                        StaffCode = staff.StaffCode,
                        StaffName = staff.Name ?? staff.StaffCode,
                        TotalPresentDays = totalPresentDays,
                        TotalAbsentDays = totalAbsentDays,
                        AppliedRuleId = applicableRule?.Id,
                        AppliedRuleEffectiveMonth = applicableRule?.EffectiveMonth,
                        AllowedAbsentDays = applicableRule?.AllowedAbsentDays,
                        BonusAmount = applicableRule?.BonusAmount ?? 0m,
                        BonusEarned = applicableRule != null
                                      && totalPresentDays + totalAbsentDays > 0
                                      && totalAbsentDays <= applicableRule.AllowedAbsentDays
                    });
                }

                return Result<List<StaffAttendanceMonthlyPayrollRowResponseModel>>.Success(data, "Success");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Processes entries in order, collects one result per entry, and saves all valid changes
        /// in a single SaveChangesAsync.
        /// </summary>
        public async Task<Result<StaffAttendanceMarkBatchResponseModel>> MarkAttendanceBatchAsync(
            StaffAttendanceMarkBatchRequestModel request)
        {
            try
            {
                // A null Entries list counts as empty and gets the validation error.
                var entries = request.Entries ?? [];

                if (entries.Count == 0)
                {
                    return Result<StaffAttendanceMarkBatchResponseModel>.ValidationError("မှတ်တမ်း ထည့်သွင်းရန် လိုအပ်ပါသည်။", null);
                }

                var staffIds = entries.Select(e => e.StaffId).Distinct().ToList();
                var dates = entries.Select(e => e.AttendanceDate).Distinct().ToList();

                // The query matches any staff id against any date, which may load extra rows;
                // lookups below use the exact staff and date pair, so extra rows are never
                // touched.
                var existing = await _context.StaffAttendances
                    .Where(x => !x.DelFg && staffIds.Contains(x.StaffId) && dates.Contains(x.AttendanceDate))
                    .ToListAsync();

                var existingByKey = existing.ToDictionary(x => (x.StaffId, x.AttendanceDate));

                // Deleted staff are not filtered out here, so their JoinDate still applies to the
                // check below.
                var staffJoinDates = await _context.Staff
                    .Where(x => staffIds.Contains(x.Id))
                    .ToDictionaryAsync(x => x.Id, x => (DateOnly?)x.JoinDate);

                // Holds new rows by staff and date, so repeated entries in one batch make a single
                // insert.
                var stagedNewByKey = new Dictionary<(int, DateOnly), StaffAttendance>();
                // A set, so an existing row edited by several entries is passed to UpdateRange
                // once.
                var updatedEntities = new HashSet<StaffAttendance>();
                // One timestamp serves every row written in this batch.
                var now = _baseService.CurrentMyanmarDateTime;
                var results = new List<StaffAttendanceMarkResultModel>(entries.Count);

                foreach (var entry in entries)
                {
                    var validationError = ValidateEntry(entry);

                    // The join-date check runs only after the field checks pass, so an entry gets
                    // at most one message.
                    if (validationError == null && staffJoinDates.TryGetValue(entry.StaffId, out var joinDate)
                        && joinDate.HasValue && entry.AttendanceDate < joinDate.Value)
                    {
                        validationError = $"ဝင်ရောက်ရက် ({joinDate.Value:dd-MM-yyyy}) မတိုင်မီ ရက်အတွက် တက်ရောက်မှု မှတ်၍ မရပါ။";
                    }

                    if (validationError != null)
                    {
                        // A failed entry is recorded and skipped; the rest of the batch still goes
                        // on.
                        results.Add(BuildResult(entry, false, validationError));
                        continue;
                    }

                    var key = (entry.StaffId, entry.AttendanceDate);

                    if (existingByKey.TryGetValue(key, out var row))
                    {
                        // For repeated keys the last entry's values win, and ModifiedDate is set
                        // to the batch time.
                        row.Status = entry.Status;
                        row.SupervisorId = entry.SupervisorId;
                        row.Remark = entry.Remark;
                        row.ModifiedDate = now;
                        updatedEntities.Add(row);
                    }
                    else if (stagedNewByKey.TryGetValue(key, out var staged))
                    {
                        // A repeated new key overwrites the staged row's fields but keeps its
                        // first CreatedDate.
                        staged.Status = entry.Status;
                        staged.SupervisorId = entry.SupervisorId;
                        staged.Remark = entry.Remark;
                    }
                    else
                    {
                        // Mapster copies the entry's same-named fields onto a new entity.
                        var newRow = entry.Adapt<StaffAttendance>();
                        newRow.CreatedDate = now;
                        newRow.DelFg = false;
                        stagedNewByKey[key] = newRow;
                    }

                    // Every valid entry gets a success result, so a repeated key yields two
                    // successes but one stored row.
                    results.Add(BuildResult(entry, true));
                }

                if (stagedNewByKey.Count > 0)
                {
                    await _context.StaffAttendances.AddRangeAsync(stagedNewByKey.Values);
                }

                if (updatedEntities.Count > 0)
                {
                    _context.StaffAttendances.UpdateRange(updatedEntities);
                }

                // When every entry fails, nothing is written and SaveChangesAsync is not called.
                if (stagedNewByKey.Count > 0 || updatedEntities.Count > 0)
                {
                    await _context.SaveChangesAsync();
                }

                var batchResponse = new StaffAttendanceMarkBatchResponseModel
                {
                    Results = results,
                    SuccessCount = results.Count(r => r.IsSuccess),
                    FailureCount = results.Count(r => !r.IsSuccess)
                };

                // A success Result is returned even if every entry failed; the message switches to
                // the counts form whenever FailureCount is above zero.
                var message = batchResponse.FailureCount == 0
                    ? "{0} is updated successfully.".Format("Attendance")
                    : $"{batchResponse.SuccessCount} အောင်မြင်၊ {batchResponse.FailureCount} မအောင်မြင်ပါ။";

                return Result<StaffAttendanceMarkBatchResponseModel>.Success(batchResponse, message);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the first failing check's message, or null when the entry is valid; the
        /// join-date check lives in the caller because it needs the database.
        /// </summary>
        private static string? ValidateEntry(StaffAttendanceMarkRequestModel entry)
        {
            if (entry.StaffId <= 0)
            {
                return "ဝန်ထမ်း ရွေးချယ်ရန် လိုအပ်ပါသည်။";
            }

            // default(DateOnly) is 0001-01-01, which stands for an unset date.
            if (entry.AttendanceDate == default)
            {
                return "ရက်စွဲ ထည့်သွင်းရန် လိုအပ်ပါသည်။";
            }

            if (!ValidStatuses.Contains(entry.Status))
            {
                return "အခြေအနေ မမှန်ကန်ပါ။ (PRESENT / ABSENT သာ ရွေးချယ်နိုင်ပါသည်)";
            }

            return null;
        }

        /// <summary>
        /// Carries the entry's staff id and date back so the caller can match each result to its
        /// input row.
        /// </summary>
        private static StaffAttendanceMarkResultModel BuildResult(StaffAttendanceMarkRequestModel entry, bool isSuccess, string? message = null)
        {
            return new StaffAttendanceMarkResultModel
            {
                StaffId = entry.StaffId,
                AttendanceDate = entry.AttendanceDate,
                IsSuccess = isSuccess,
                Message = message
            };
        }

        public async Task<Result<StaffAttendanceDetailResponseModel>> GetStaffDetailAsync(StaffAttendanceDetailRequestModel request)
        {
            try
            {
                // A deleted staff member is reported as not found.
                var staff = await _context.Staff
                    .FirstOrDefaultAsync(x => x.Id == request.StaffId && !x.DelFg);

                if (staff == null)
                {
                    return Result<StaffAttendanceDetailResponseModel>.NotFoundError("{0} is not found.".Format("Staff"), null);
                }

                var periodStart = new DateOnly(request.PayrollYear, request.PayrollMonth, 1);
                var periodEnd = periodStart.AddMonths(1).AddDays(-1);

                var attendances = await _context.StaffAttendances
                    .Where(x => x.StaffId == request.StaffId && !x.DelFg
                             && x.AttendanceDate >= periodStart && x.AttendanceDate <= periodEnd)
                    .ToListAsync();

                // Keeps the latest modified row per date, as the other reads do.
                var attendanceByDate = attendances
                    .GroupBy(x => x.AttendanceDate)
                    .ToDictionary(g => g.Key, g => g.OrderByDescending(x => x.ModifiedDate ?? x.CreatedDate).First());

                var days = new List<StaffAttendanceDayCellResponseModel>();

                // One cell for each calendar day, for example 30 cells for April.
                for (var d = periodStart; d <= periodEnd; d = d.AddDays(1))
                {
                    days.Add(new StaffAttendanceDayCellResponseModel
                    {
                        AttendanceDate = d,
                        IsBeforeJoin = d < staff.JoinDate,
                        Status = d >= staff.JoinDate && attendanceByDate.TryGetValue(d, out var att) ? att.Status : null
                    });
                }

                // Counting from the cells leaves out days before JoinDate and days with no mark.
                var presentCount = days.Count(d => d.Status == "PRESENT");
                var absentCount = days.Count(d => d.Status == "ABSENT");

                var applicableRule = await _attendanceBonusSettingService.GetRuleForMonthAsync(
                    request.PayrollYear, request.PayrollMonth);

                var response = new StaffAttendanceDetailResponseModel
                {
                    StaffId = staff.Id,
                    StaffCode = staff.StaffCode,
                    StaffName = staff.Name ?? staff.StaffCode,
                    PeriodStart = periodStart,
                    PeriodEnd = periodEnd,
                    Days = days,
                    TotalPresentDays = presentCount,
                    TotalAbsentDays = absentCount,
                    AppliedRuleId = applicableRule?.Id,
                    AppliedRuleEffectiveMonth = applicableRule?.EffectiveMonth,
                    AllowedAbsentDays = applicableRule?.AllowedAbsentDays,
                    BonusAmount = applicableRule?.BonusAmount ?? 0m,
                    BonusEarned = applicableRule != null
                                  && (presentCount + absentCount) > 0
                                  && absentCount <= applicableRule.AllowedAbsentDays
                };

                return Result<StaffAttendanceDetailResponseModel>.Success(response, "Success");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
