/*
 * Manages attendance bonus rules, each keyed by the first day of an effective month. Create and
 * Update validate, normalise the month and refuse a second non-deleted rule for that month; Delete
 * only sets DelFg. The rule that applies on a date is the latest non-deleted one whose month falls
 * on or before it, with ties going to the higher Id. The same ordering gives the Scheduled,
 * InForce and Superseded status in both the list and the single read. The current day always comes
 * from IBaseService.CurrentMyanmarDateTime.
 */
using Database.AppDbContextModels;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Mapster;

namespace Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;

public class AttendanceBonusSettingService(AppDbContext context, IBaseService baseService) : IAttendanceBonusSettingService
{
    public async Task<Result<List<AttendanceBonusSettingResponseModel>>> GetAllAsync()
    {
        try
        {
            // This is the same order GetApplicableRuleAsync uses, so the first non-future row met
            // below is the rule it would return for today.
            var items = await context.AttendanceBonusSettings
                .Where(r => !r.DelFg)
                .OrderByDescending(r => r.EffectiveMonth)
                .ThenByDescending(r => r.Id)
                .ToListAsync();

            var today = DateOnly.FromDateTime(baseService.CurrentMyanmarDateTime);
            var response = new List<AttendanceBonusSettingResponseModel>();
            // The flag ensures that at most one row in the list is marked InForce.
            var inForceAssigned = false;

            foreach (var item in items)
            {
                var model = item.Adapt<AttendanceBonusSettingResponseModel>();
                // Example with today in month M and rules for M+1, M and M-2: M+1 is Scheduled, M
                // is the first non-future row and becomes InForce, and M-2 is Superseded.
                if (item.EffectiveMonth > today)
                {
                    model.Status = AttendanceBonusRuleStatus.Scheduled;
                }
                else if (!inForceAssigned)
                {
                    model.Status = AttendanceBonusRuleStatus.InForce;
                    inForceAssigned = true;
                }
                else
                {
                    model.Status = AttendanceBonusRuleStatus.Superseded;
                }

                response.Add(model);
            }

            return Result<List<AttendanceBonusSettingResponseModel>>.Success(response, "Success");
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<AttendanceBonusSettingResponseModel>> GetByIdAsync(int id)
    {
        try
        {
            // Soft-deleted rows are filtered out, so the id of a deleted rule reads as not found.
            var item = await context.AttendanceBonusSettings
                .FirstOrDefaultAsync(r => r.Id == id && !r.DelFg);

            if (item == null)
            {
                return Result<AttendanceBonusSettingResponseModel>.NotFoundError(
                    "{0} is not found.".Format("Attendance Bonus Setting"));
            }

            // Working out the status can take a second query, made by the helper below.
            return Result<AttendanceBonusSettingResponseModel>.Success(
                await ToResponseModelWithStatusAsync(item), "Success");
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<AttendanceBonusSettingResponseModel>> CreateAsync(AttendanceBonusSettingRequestModel request)
    {
        try
        {
            // Checks that a month was given and that absent days lie in 0 to 31, and returns the
            // first failing message.
            var validation = ValidateRuleFields(request);
            if (validation != null)
            {
                return Result<AttendanceBonusSettingResponseModel>.ValidationError(validation);
            }

            // A request dated the 17th is stored as the 1st of that month, so two requests for
            // different days of one month clash.
            var effectiveMonth = NormalizeToMonthStart(request.EffectiveMonth);
            var existing = await GetSettingForMonthAsync(effectiveMonth);
            if (existing != null)
            {
                // The clashing rule is returned with the error so the caller can edit it instead.
                return Result<AttendanceBonusSettingResponseModel>.DuplicateRecordError(
                    $"{effectiveMonth:MMMM yyyy} အတွက် သတ်မှတ်ချက် ရှိပြီးဖြစ်ပါသည်။ ရှိပြီးသားစည်းမျဉ်းကို ပြင်ဆင်ပါ။",
                    existing.Adapt<AttendanceBonusSettingResponseModel>());
            }

            var entity = new AttendanceBonusSetting
            {
                BonusAmount = request.BonusAmount,
                AllowedAbsentDays = request.AllowedAbsentDays,
                EffectiveMonth = effectiveMonth,
                Remark = request.Remark,
                CreatedDate = baseService.CurrentMyanmarDateTime,
                CreatedBy = request.CreatedBy,
                DelFg = false,
            };

            await context.AttendanceBonusSettings.AddAsync(entity);
            await context.SaveChangesAsync();

            // On success only a message is returned, with no model.
            return Result<AttendanceBonusSettingResponseModel>.Success("{0} is created successfully.".Format("Attendance Bonus Setting"));
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<AttendanceBonusSettingResponseModel>> UpdateAsync(AttendanceBonusSettingRequestModel request)
    {
        try
        {
            var validation = ValidateRuleFields(request);
            if (validation != null)
            {
                return Result<AttendanceBonusSettingResponseModel>.ValidationError(validation);
            }

            var setting = await context.AttendanceBonusSettings
                .FirstOrDefaultAsync(r => r.Id == request.Id && !r.DelFg);
            if (setting == null)
            {
                return Result<AttendanceBonusSettingResponseModel>.NotFoundError(
                    "{0} is not found.".Format("Attendance Bonus Setting"));
            }

            // The month is normalised before the clash check and before the Adapt below, so the
            // saved month is the first of the month.
            request.EffectiveMonth = NormalizeToMonthStart(request.EffectiveMonth);

            // excludeId stops the rule from clashing with itself, so an update that keeps the same
            // month goes through.
            var conflict = await GetSettingForMonthAsync(request.EffectiveMonth, excludeId: request.Id);
            if (conflict != null)
            {
                return Result<AttendanceBonusSettingResponseModel>.DuplicateRecordError(
                    $"{request.EffectiveMonth:MMMM yyyy} အတွက် အခြားစည်းမျဉ်း (ID {conflict.Id}) ရှိပြီးဖြစ်ပါသည်။",
                    conflict.Adapt<AttendanceBonusSettingResponseModel>());
            }

            // Mapster copies the request's matching properties onto the loaded entity, so the
            // normalised month is the one saved.
            request.Adapt(setting);
            setting.ModifiedDate = baseService.CurrentMyanmarDateTime;
            context.AttendanceBonusSettings.Update(setting);
            await context.SaveChangesAsync();

            return Result<AttendanceBonusSettingResponseModel>.Success("{0} is updated successfully.".Format("Attendance Bonus Setting"));
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<AttendanceBonusSettingResponseModel>> DeleteAsync(int id)
    {
        try
        {
            var setting = await context.AttendanceBonusSettings
                .FirstOrDefaultAsync(r => r.Id == id && !r.DelFg);
            if (setting == null)
            {
                return Result<AttendanceBonusSettingResponseModel>.NotFoundError(
                    "{0} is not found.".Format("Attendance Bonus Setting"));
            }

            var today = DateOnly.FromDateTime(baseService.CurrentMyanmarDateTime);
            // The rule in force today is found the same way as in the list, so only that rule is
            // protected; scheduled and superseded rules can be deleted.
            var inForce = await GetApplicableRuleAsync(today);
            if (inForce?.Id == setting.Id)
            {
                return Result<AttendanceBonusSettingResponseModel>.ValidationError(
                    "လက်ရှိအသက်ဝင်နေသော စည်းမျဉ်းကို ဖျက်၍မရပါ။");
            }

            setting.ModifiedDate = baseService.CurrentMyanmarDateTime;
            // This is a soft delete: the row stays in the table, and every query in this service
            // skips it through the DelFg filter.
            setting.DelFg = true;
            context.AttendanceBonusSettings.Update(setting);
            await context.SaveChangesAsync();

            return Result<AttendanceBonusSettingResponseModel>.Success("{0} is deleted successfully.".Format("Attendance Bonus Setting"));
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<AttendanceBonusSettingResponseModel?> GetApplicableRuleAsync(DateOnly targetDate)
    {
        // Example: with rules for months M-2 and M+1 and a target date inside month M, the M-2
        // rule is returned; if no rule starts on or before the target date, the result is null.
        var entity = await context.AttendanceBonusSettings
            .Where(r => !r.DelFg && r.EffectiveMonth <= targetDate)
            .OrderByDescending(r => r.EffectiveMonth)
            .ThenByDescending(r => r.Id)
            .FirstOrDefaultAsync();

        return entity?.Adapt<AttendanceBonusSettingResponseModel>();
    }

    public Task<AttendanceBonusSettingResponseModel?> GetRuleForMonthAsync(int year, int month)
    {
        // DateOnly throws ArgumentOutOfRangeException when month is outside 1 to 12 or the year is
        // out of range.
        var monthStart = new DateOnly(year, month, 1);
        return GetApplicableRuleAsync(monthStart);
    }

    private static string? ValidateRuleFields(AttendanceBonusSettingRequestModel request)
    {
        // The default DateOnly value counts as no month having been chosen.
        if (request.EffectiveMonth == default)
        {
            return "စတင်အသက်ဝင်မည့်လ ရွေးချယ်ရန် လိုအပ်ပါသည်။";
        }

        if (request.AllowedAbsentDays < 0 || request.AllowedAbsentDays > 31)
        {
            return "လစဉ် ခွင့်ပြုချက်ပျက်ရက်သည် ၀ နှင့် ၃၁ ကြားရှိရပါမည်။";
        }

        return null;
    }

    private static DateOnly NormalizeToMonthStart(DateOnly month)
    {
        return new DateOnly(month.Year, month.Month, 1);
    }

    private Task<AttendanceBonusSetting?> GetSettingForMonthAsync(DateOnly effectiveMonth, int? excludeId = null)
    {
        // With no excludeId the Id filter compares against 0, so every row with a non-zero Id can
        // match.
        return context.AttendanceBonusSettings
            .FirstOrDefaultAsync(r => !r.DelFg
                && r.EffectiveMonth == effectiveMonth
                && r.Id != (excludeId ?? 0));
    }

    /// <summary>
    /// A future rule is Scheduled without a query; otherwise the rule is InForce only if the lookup
    /// for today returns this same Id, else Superseded.
    /// </summary>
    private async Task<AttendanceBonusSettingResponseModel> ToResponseModelWithStatusAsync(AttendanceBonusSetting entity)
    {
        var model = entity.Adapt<AttendanceBonusSettingResponseModel>();
        var today = DateOnly.FromDateTime(baseService.CurrentMyanmarDateTime);
        if (entity.EffectiveMonth > today)
        {
            model.Status = AttendanceBonusRuleStatus.Scheduled;
            return model;
        }

        var inForce = await GetApplicableRuleAsync(today);
        model.Status = inForce?.Id == entity.Id
            ? AttendanceBonusRuleStatus.InForce
            : AttendanceBonusRuleStatus.Superseded;
        return model;
    }
}
