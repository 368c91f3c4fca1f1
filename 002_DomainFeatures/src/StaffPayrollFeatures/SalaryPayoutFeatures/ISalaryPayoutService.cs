/*
 * Contract for payroll payouts. It lists payouts page by page, reads and calculates one staff
 * member's payout, calculates a whole month, and pays out. Two constant classes hold the clearing
 * frequencies and the payout statuses.
 */
using Shared;
using Shared.Models;

namespace Domain.Features.StaffPayrollFeatures.SalaryPayoutFeatures;

public interface ISalaryPayoutService
{
    Task<Result<PagingResponse<SalaryPayoutListRowResponseModel>>> GetListPaginatedAsync(SalaryPayoutListRequestModel request);

    Task<Result<SalaryPayoutDetailResponseModel>> GetDetailAsync(SalaryPayoutStaffRequestModel request);

    Task<Result<SalaryPayoutDetailResponseModel>> CalculateAsync(SalaryPayoutStaffRequestModel request);

    Task<Result<SalaryPayoutCalculateAllResponseModel>> CalculateAllAsync(SalaryPayoutMonthRequestModel request);

    Task<Result<SalaryPayoutDetailResponseModel>> PayOutAsync(SalaryPayoutStaffRequestModel request);
}

/// <summary>
/// Upper-case frequency codes for clearing benefits and deductions daily or monthly.
/// </summary>
public static class BenefitDeductionFrequency
{
    public const string DailyClearing = "DAILY_CLEARING";

    public const string MonthlyClearing = "MONTHLY_CLEARING";
}

/// <summary>
/// Upper-case payout states: pending, calculated and paid.
/// </summary>
public static class PayrollPaymentStatus
{
    public const string Pending = "PENDING";
    public const string Calculated = "CALCULATED";
    public const string Paid = "PAID";
}
