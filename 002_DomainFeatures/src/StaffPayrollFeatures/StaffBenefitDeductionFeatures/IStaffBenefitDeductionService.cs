/*
 * Declares the asynchronous contract for staff benefit and deduction lines: creating, updating and
 * deleting them, and listing them per line, per staff member or as totals. Every call returns its
 * payload wrapped in a Shared Result.
 */
using Shared;

namespace Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures;

public interface IStaffBenefitDeductionService
{
    Task<Result<StaffBenefitDeductionLineResponseModel>> CreateAsync(StaffBenefitDeductionRequestModel request);
    Task<Result<StaffBenefitDeductionLineResponseModel>> UpdateAsync(StaffBenefitDeductionRequestModel request);
    /// <summary>
    /// Delete takes its own request model rather than a bare id, and still returns the affected
    /// line model.
    /// </summary>
    Task<Result<StaffBenefitDeductionLineResponseModel>> DeleteAsync(StaffBenefitDeductionDeleteRequestModel request);
    Task<Result<List<StaffBenefitDeductionLineResponseModel>>> GetLinesAsync(StaffBenefitDeductionLineListRequestModel request);
    Task<Result<List<StaffBenefitDeductionStaffSummaryResponseModel>>> GetStaffSummariesAsync(StaffBenefitDeductionStaffSummaryListRequestModel request);
    Task<Result<StaffBenefitDeductionTotalsResponseModel>> GetTotalsAsync(StaffBenefitDeductionTotalsRequestModel request);
    Task<Result<bool>> SettleStaffAsync(StaffBenefitDeductionSettleRequestModel request);
    /// <summary>
    /// Takes raw ids instead of a request model, tying chosen benefit and deduction ids of one
    /// staff member to one payroll.
    /// </summary>
    Task<Result<StaffBenefitDeductionSettleForPayrollResponseModel>> SettleForPayrollAsync(int staffId, int payrollId, IEnumerable<int> benefitIds, IEnumerable<int> deductionIds);
}
