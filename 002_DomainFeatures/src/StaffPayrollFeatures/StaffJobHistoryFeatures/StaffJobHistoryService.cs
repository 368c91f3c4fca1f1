/*
 * Keeps a dated history of each staff member's position and base salary, with audit log rows
 * written beside every change. CreateAsync validates the request, closes overlapping records, adds
 * the new record and copies its position onto the staff row. UpdateAsync and CorrectAsync edit one
 * record in place, and DeleteAsync sets its DelFg flag. Each write method stages all its changes
 * on the shared context and commits them with one SaveChangesAsync at the end, so history rows,
 * staff rows and audit rows are saved together. Reads go through GetQuery, and
 * GetStaffSummariesAsync picks one current record per staff member in memory.
 */
using Database.AppDbContextModels;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;
using Mapster;

namespace Domain.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;

public partial class StaffJobHistoryService : IStaffJobHistoryService
{
    /// <summary>
    /// Used for the "MMMM yyyy" and "dd-MM-yyyy" display strings so month names do not depend on
    /// the server's culture; the N0 salary strings in interpolations do not use it.
    /// </summary>
    private static readonly System.Globalization.CultureInfo DisplayCulture = System.Globalization.CultureInfo.InvariantCulture;

    private readonly AppDbContext _context;
    private readonly IBaseService _baseService;

    public StaffJobHistoryService(AppDbContext context, IBaseService baseService)
    {
        _context = context;
        _baseService = baseService;
    }

    public async Task<Result<List<StaffJobHistoryResponseModel>>> GetAllAsync()
    {
        // Passes false and null, the same two arguments GetPagination takes from IncludeDeleted
        // and StaffId.
        var responseList = await GetQuery(false, null).ToListAsync();
        return Result<List<StaffJobHistoryResponseModel>>.Success(responseList, "Success");
    }

    public Task<Result<PagingResponse<StaffJobHistoryResponseModel>>> GetPagination(StaffJobHistoryListRequestModel request)
    {
        var query = GetQuery(request.IncludeDeleted, request.StaffId);
        var searchableColumns = GetSearchableColumns();
        var pageSetting = request.PageSetting;
        // Search, Sort and ToPageResponse return a Result directly rather than a task, so the
        // method wraps that Result in a completed task instead of awaiting it.
        var response = query.Search(pageSetting, searchableColumns).Sort(pageSetting).ToPageResponse(pageSetting);
        return Task.FromResult(response);
    }

    public async Task<Result<StaffJobHistoryResponseModel>> GetByIdAsync(int id)
    {
        var response = await GetQuery(false, null).FirstOrDefaultAsync(x => x.Id == id);
        if (response == null)
        {
            return Result<StaffJobHistoryResponseModel>.NotFoundError("{0} is not found.".Format("Staff Job History"));
        }

        return Result<StaffJobHistoryResponseModel>.Success(response, "Success");
    }

    public async Task<Result<StaffJobHistoryResponseModel>> CreateAsync(StaffJobHistoryRequestModel request)
    {
        // The staff check runs before the date-order check, so a request with a missing staff
        // member reports not-found even when its dates are also wrong.
        var staffExists = await StaffExistsAsync(request.StaffId);
        if (!staffExists)
        {
            return Result<StaffJobHistoryResponseModel>.NotFoundError("{0} is not found.".Format("Staff"));
        }

        if (request.EffectiveEndDate.HasValue && request.EffectiveEndDate.Value < request.EffectiveStartDate)
        {
            return Result<StaffJobHistoryResponseModel>.ValidationError("ပြီးဆုံးသည့်ရက်စွဲသည် စတင်သည့်ရက်စွဲထက် မစောရပါ။");
        }

        // Start dates are stored as the first of their month; for example, the 17th of a month
        // becomes the 1st.
        request.EffectiveStartDate = FirstOfMonth(request.EffectiveStartDate);

        // Casting to a nullable DateOnly makes FirstOrDefaultAsync return null when the staff
        // member has no active records, instead of a default DateOnly.
        var latestHistory = await _context.StaffJobHistories
            .Where(x => x.StaffId == request.StaffId && !x.DelFg)
            .OrderByDescending(x => x.EffectiveStartDate)
            .Select(x => (DateOnly?)x.EffectiveStartDate)
            .FirstOrDefaultAsync();

        // The new month must come strictly after the latest record's month. If the latest record
        // starts in March, a request for March or earlier is rejected and April passes; the
        // message tells the user to correct the existing record instead.
        if (latestHistory.HasValue && request.EffectiveStartDate <= FirstOfMonth(latestHistory.Value))
        {
            return Result<StaffJobHistoryResponseModel>.ValidationError(
                $"စတင်သည့် လသည် လက်ရှိ လစာ လ ({latestHistory.Value.ToString("MMMM yyyy", DisplayCulture)}) နောက်ပိုင်း ဖြစ်ရပါမည်။ ယခုလ လစာ မှားယွင်းနေပါက 'ပြင်ဆင်မည်' ကို အသုံးပြုပါ။");
        }

        // FirstAsync throws if no row matches; StaffExistsAsync has already checked this staff
        // member.
        var staff = await _context.Staff.FirstAsync(x => x.Id == request.StaffId && !x.DelFg);

        // A blank position inherits the latest non-empty history position, then the staff row's
        // position.
        request.Position = string.IsNullOrWhiteSpace(request.Position)
            ? await GetCurrentPositionAsync(staff)
            : request.Position.Trim();

        // Picks every active record that is still open or ends on or after the new start. Each of
        // these is closed on the day before the new start; for a new start on the 1st of April,
        // each gets an end date on the 31st of March.
        var previousHistories = await _context.StaffJobHistories.Where(x =>
                x.StaffId == request.StaffId
                && !x.DelFg
                && (x.EffectiveEndDate == null || x.EffectiveEndDate >= request.EffectiveStartDate))
            .ToListAsync();

        foreach (var history in previousHistories)
        {
            history.EffectiveEndDate = request.EffectiveStartDate.AddDays(-1);
            history.ModifiedDate = _baseService.CurrentMyanmarDateTime;
            // ModifiedBy changes only when a positive creator id is supplied; otherwise the old
            // value stays.
            if (request.CreatedBy > 0)
            {
                history.ModifiedBy = request.CreatedBy;
            }

            _context.StaffJobHistories.Update(history);
        }

        var response = request.Adapt<StaffJobHistory>();
        response.CreatedDate = _baseService.CurrentMyanmarDateTime;
        response.DelFg = false;
        await _context.StaffJobHistories.AddAsync(response);

        // The staff row always takes the new record's position, including one inherited above.
        staff.Position = request.Position;
        _context.Staff.Update(staff);

        // Creation logs have a null old value; the salary is written with N0 grouping and an MMK
        // suffix.
        AddAuditLog(request.StaffId, "Position Change", null, request.Position, request.CreatedBy);
        AddAuditLog(request.StaffId, "Salary Adjustment", null, $"{request.BaseSalary:N0} MMK", request.CreatedBy);

        await _context.SaveChangesAsync();
        return Result<StaffJobHistoryResponseModel>.Success("{0} is created successfully.".Format("Staff Job History"));
    }

    public async Task<Result<StaffJobHistoryResponseModel>> UpdateAsync(StaffJobHistoryRequestModel request)
    {
        var staffExists = await StaffExistsAsync(request.StaffId);
        if (!staffExists)
        {
            return Result<StaffJobHistoryResponseModel>.NotFoundError("{0} is not found.".Format("Staff"));
        }

        if (request.EffectiveEndDate.HasValue && request.EffectiveEndDate.Value < request.EffectiveStartDate)
        {
            return Result<StaffJobHistoryResponseModel>.ValidationError("ပြီးဆုံးသည့်ရက်စွဲသည် စတင်သည့်ရက်စွဲထက် မစောရပါ။");
        }

        // Only records whose DelFg is false can be updated.
        var entity = await _context.StaffJobHistories.FirstOrDefaultAsync(x => x.Id == request.Id && !x.DelFg);
        if (entity == null)
        {
            return Result<StaffJobHistoryResponseModel>.NotFoundError("{0} is not found.".Format("Staff Job History"));
        }

        // The old values are captured before Adapt overwrites them, so the audit comparison can
        // use them.
        var oldPosition = entity.Position;
        var oldSalary = entity.BaseSalary;

        // Unlike CreateAsync, UpdateAsync does not move the dates to the first of the month,
        // compare them with other records, or sync staff.Position.
        request.Adapt(entity);
        entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
        _context.StaffJobHistories.Update(entity);

        // Each audit row is added only when its old and new text differ.
        AddAuditLogIfChanged(entity.StaffId, "Position Change", oldPosition, entity.Position, request.ModifiedBy);
        AddAuditLogIfChanged(entity.StaffId, "Salary Adjustment", $"{oldSalary:N0} MMK", $"{entity.BaseSalary:N0} MMK", request.ModifiedBy);

        await _context.SaveChangesAsync();
        return Result<StaffJobHistoryResponseModel>.Success("{0} is updated successfully.".Format("Staff Job History"));
    }

    public async Task<Result<StaffJobHistoryResponseModel>> CorrectAsync(StaffJobHistoryRequestModel request)
    {
        // Correction changes only position, salary and reason. It leaves the dates alone and does
        // not check that the staff member exists.
        var entity = await _context.StaffJobHistories.FirstOrDefaultAsync(x => x.Id == request.Id && !x.DelFg);
        if (entity == null)
        {
            return Result<StaffJobHistoryResponseModel>.NotFoundError("{0} is not found.".Format("Staff Job History"));
        }

        // A salary of zero or below is rejected, so 0 fails and 1 passes.
        if (request.BaseSalary <= 0)
        {
            return Result<StaffJobHistoryResponseModel>.ValidationError("လစာသည် 0 ထက်ကြီးရမည်");
        }

        var oldPosition = entity.Position;
        var oldSalary = entity.BaseSalary;

        // A blank position keeps the existing one rather than clearing it.
        if (!string.IsNullOrWhiteSpace(request.Position))
        {
            entity.Position = request.Position.Trim();
        }

        entity.BaseSalary = request.BaseSalary;
        entity.ChangeReason = request.ChangeReason;
        entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
        entity.ModifiedBy = request.ModifiedBy;

        _context.StaffJobHistories.Update(entity);

        // Sync staff.Position to latest open-ended record so it matches the display position
        if (!entity.EffectiveEndDate.HasValue)
        {
            // If the staff row is missing or marked deleted, the sync is skipped and the
            // correction still saves.
            var staff = await _context.Staff.FirstOrDefaultAsync(x => x.Id == entity.StaffId && !x.DelFg);
            if (staff != null && staff.Position != entity.Position)
            {
                staff.Position = entity.Position;
                _context.Staff.Update(staff);
            }
        }

        // These use the "Correction" labels rather than the "Change" and "Adjustment" labels, so
        // audit readers can tell the two kinds of edit apart.
        AddAuditLogIfChanged(entity.StaffId, "Position Correction", oldPosition, entity.Position, request.ModifiedBy);
        AddAuditLogIfChanged(
            entity.StaffId,
            "Salary Correction",
            $"{oldSalary:N0} MMK",
            $"{entity.BaseSalary:N0} MMK",
            request.ModifiedBy);

        await _context.SaveChangesAsync();
        return Result<StaffJobHistoryResponseModel>.Success("{0} is updated successfully.".Format("Staff Job History"));
    }

    public async Task<Result<StaffJobHistoryResponseModel>> DeleteAsync(int id)
    {
        var entity = await _context.StaffJobHistories.FirstOrDefaultAsync(x => x.Id == id && !x.DelFg);
        if (entity == null)
        {
            return Result<StaffJobHistoryResponseModel>.NotFoundError("{0} is not found.".Format("Staff Job History"));
        }

        // A soft delete that writes no audit row, leaves other records' end dates as they are and
        // does not change staff.Position.
        entity.DelFg = true;
        entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
        _context.StaffJobHistories.Update(entity);
        await _context.SaveChangesAsync();
        return Result<StaffJobHistoryResponseModel>.Success("{0} is deleted successfully.".Format("Staff Job History"));
    }

    public async Task<Result<List<StaffJobHistoryStaffSummaryResponseModel>>> GetStaffSummariesAsync(StaffJobHistoryStaffSummaryListRequestModel request)
    {
        var query = _context.Staff.Where(s => !s.DelFg);

        if (!string.IsNullOrWhiteSpace(request.SearchKeyword))
        {
            var keyword = request.SearchKeyword.Trim();
            // && binds tighter than ||, so each null check guards only its own Contains; a row
            // matches if any one of the four columns contains the keyword.
            query = query.Where(s =>
                s.StaffCode != null && s.StaffCode.Contains(keyword) ||
                s.Name != null && s.Name.Contains(keyword) ||
                s.Position != null && s.Position.Contains(keyword) ||
                s.Nrc != null && s.Nrc.Contains(keyword));
        }

        var staffList = await query.OrderBy(s => s.StaffCode).ToListAsync();
        var staffIds = staffList.Select(s => s.Id).ToList();

        // Loads the histories for all listed staff in one query and then matches them in memory,
        // instead of running one query per staff member.
        var histories = await _context.StaffJobHistories
            .Where(x => !x.DelFg && staffIds.Contains(x.StaffId))
            .ToListAsync();

        var response = staffList.Select(staff =>
        {
            // Sorting the bool descending puts open-ended records (true) first, so an open record
            // wins over a closed one that starts later; among equals, the later start wins.
            var latestHistory = histories
                .Where(h => h.StaffId == staff.Id)
                .OrderByDescending(h => !h.EffectiveEndDate.HasValue)
                .ThenByDescending(h => h.EffectiveStartDate)
                .FirstOrDefault();

            var salary = latestHistory?.BaseSalary;
            // A missing record and a salary of 0 both count as not set, and the display then shows
            // the fixed placeholder text.
            var isSalarySet = salary.HasValue && salary.Value > 0;
            var effectiveStartDate = latestHistory?.EffectiveStartDate;

            // Position falls back to the staff row when the chosen record's position is blank;
            // DobDisplay is empty when Dob holds its default value.
            return new StaffJobHistoryStaffSummaryResponseModel
            {
                StaffId = staff.Id,
                StaffCode = staff.StaffCode,
                StaffName = staff.Name ?? string.Empty,
                Position = !string.IsNullOrWhiteSpace(latestHistory?.Position) ? latestHistory!.Position : staff.Position,
                Gender = staff.Gender,
                Dob = staff.Dob,
                DobDisplay = staff.Dob != default ? staff.Dob.ToString("dd-MM-yyyy", DisplayCulture) : string.Empty,
                Nrc = staff.Nrc,
                BaseSalary = salary,
                IsSalarySet = isSalarySet,
                SalaryDisplay = isSalarySet ? $"{salary!.Value:N0} MMK" : "လစာ မသတ်မှတ်ရသေး",
                EffectiveStartDate = effectiveStartDate,
                EffectiveDateDisplay = effectiveStartDate.HasValue
                    ? effectiveStartDate.Value.ToString("MMMM yyyy", DisplayCulture)
                    : string.Empty
            };
        }).ToList();

        return Result<List<StaffJobHistoryStaffSummaryResponseModel>>.Success(response, "Success");
    }

    private static DateOnly FirstOfMonth(DateOnly date) => new(date.Year, date.Month, 1);

    private async Task<string> GetCurrentPositionAsync(Staff staff)
    {
        // Only exact empty strings are excluded, so a whitespace-only position can still be
        // returned.
        var latestPosition = await _context.StaffJobHistories
            .Where(x => x.StaffId == staff.Id && !x.DelFg && x.Position != "")
            .OrderByDescending(x => x.EffectiveStartDate)
            .Select(x => x.Position)
            .FirstOrDefaultAsync();

        // Falls back from the latest history position to the staff row's position, then to an
        // empty string.
        return latestPosition ?? staff.Position ?? string.Empty;
    }

    private async Task<bool> StaffExistsAsync(int staffId)
        => await _context.Staff.AnyAsync(x => x.Id == staffId && !x.DelFg);

    private void AddAuditLogIfChanged(int staffId, string fieldChanged, string? oldValue, string? newValue, int? changedBy)
    {
        // An ordinal match skips the log, and this includes two null values.
        if (string.Equals(oldValue, newValue, StringComparison.Ordinal))
        {
            return;
        }

        AddAuditLog(staffId, fieldChanged, oldValue, newValue, changedBy);
    }

    private void AddAuditLog(int staffId, string fieldChanged, string? oldValue, string? newValue, int? changedBy)
    {
        // Only adds the row to the context; it is saved by the caller's SaveChangesAsync. Its time
        // comes from DevCode.CurrentMyanmarDateTime, while the history rows use _baseService's
        // clock.
        var log = new StaffAuditLog
        {
            StaffId = staffId,
            FieldChanged = fieldChanged,
            OldValue = oldValue,
            NewValue = newValue,
            ChangedAt = DevCode.CurrentMyanmarDateTime,
            ChangedBy = changedBy
        };

        _context.StaffAuditLogs.Add(log);
    }

    private static List<string> GetSearchableColumns()
    {
        // GetPagination passes these names to Search as the columns the keyword is matched
        // against.
        return new List<string>
        {
            "StaffCode",
            "StaffName",
            "StaffNrc",
            "StaffPhone",
            "StaffAddress",
            "EmergencyContactName",
            "EmergencyContactPhone",
            "Position",
            "Remark"
        };
    }
}
