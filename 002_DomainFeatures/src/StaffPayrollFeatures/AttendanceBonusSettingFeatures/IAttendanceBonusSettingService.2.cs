using Domain.Features.ExpenseFeatures.AccountsReceivableFeatures;
using Shared;

namespace Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;

/// <summary>
/// Rule states in declaration order, so their underlying values are Superseded 0, InForce 1 and
/// Scheduled 2.
/// </summary>
public enum AttendanceBonusRuleStatus
{
    Superseded,
    InForce,
    Scheduled,
}

/// <summary>
/// Contract for attendance bonus settings keyed by int id. Besides CRUD, it resolves which rule
/// applies to a date or a month.
/// </summary>
public interface IAttendanceBonusSettingService
{
    Task<Result<List<AttendanceBonusSettingResponseModel>>> GetAllAsync();
    Task<Result<AttendanceBonusSettingResponseModel>> GetByIdAsync(int id);
    Task<Result<AttendanceBonusSettingResponseModel>> CreateAsync(AttendanceBonusSettingRequestModel request);
    Task<Result<AttendanceBonusSettingResponseModel>> UpdateAsync(AttendanceBonusSettingRequestModel request);
    Task<Result<AttendanceBonusSettingResponseModel>> DeleteAsync(int id);

    /// <summary>
    /// Returns the response model directly, not wrapped in a Result, so null is the only "no rule"
    /// signal.
    /// </summary>
    Task<AttendanceBonusSettingResponseModel?> GetApplicableRuleAsync(DateOnly targetDate);

    Task<AttendanceBonusSettingResponseModel?> GetRuleForMonthAsync(int year, int month);
}
