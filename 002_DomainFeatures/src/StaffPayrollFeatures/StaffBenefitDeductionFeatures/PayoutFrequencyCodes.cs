/*
 * String codes naming the daily and monthly clearing payout frequencies.
 */
namespace Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures;

public static class PayoutFrequencyCodes
{
    public const string Daily = "DAILY_CLEARING";
    public const string Monthly = "MONTHLY_CLEARING";
}
