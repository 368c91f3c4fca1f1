/*
 * Carries four integer tallies describing the outcome of calculating salary payouts for a whole
 * month.
 */
namespace Domain.Features.StaffPayrollFeatures.SalaryPayoutFeatures;

public class SalaryPayoutCalculateAllResponseModel
{
    public int CalculatedCount { get; set; }
    public int RecalculatedCount { get; set; }
    public int AlreadyPaidCount { get; set; }
    public int NoSalaryCount { get; set; }
}
