using Shared;

namespace Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;

/// <summary>
/// Rules are classed by effective period: past rules are Superseded, the current one is InForce,
/// and future ones are Scheduled.
/// </summary>
public enum AttendanceBonusRuleStatus
{
    /// <summary>
    /// Members number 0, 1 and 2 in declaration order, so reordering them changes each status's
    /// numeric value.
    /// </summary>
    Superseded,
    InForce,
    Scheduled,
}

/// <summary>
/// Rules are keyed by the first day of their effective month.
/// </summary>
public interface IAttendanceBonusSettingService
{
    /// <summary>
    /// Rejects a second live rule for the same month; any day within the month counts as that
    /// month.
    /// </summary>
    Task<Result<AttendanceBonusSettingResponseModel>> CreateAsync(AttendanceBonusSettingRequestModel request);
    Task<Result<AttendanceBonusSettingResponseModel>> UpdateAsync(AttendanceBonusSettingRequestModel request);
    Task<Result<AttendanceBonusSettingResponseModel>> GetByIdAsync(int id);
    Task<Result<List<AttendanceBonusSettingResponseModel>>> GetAllAsync();
    /// <summary>
    /// Soft-deletes, and refuses the rule in force today.
    /// </summary>
    Task<Result<AttendanceBonusSettingResponseModel>> DeleteAsync(int id);

    /// <summary>
    /// Returns the rule whose <see cref="AttendanceBonusSettingResponseModel.EffectiveMonth"/> is on or
    /// before <paramref name="targetDate"/> (the latest such rule). Null if none apply.
    /// </summary>
    Task<AttendanceBonusSettingResponseModel?> GetApplicableRuleAsync(DateOnly targetDate);

    /// <summary>
    /// Convenience overload of <see cref="GetApplicableRuleAsync"/> using the first day of the calendar month.
    /// </summary>
    Task<AttendanceBonusSettingResponseModel?> GetRuleForMonthAsync(int year, int month);
}
