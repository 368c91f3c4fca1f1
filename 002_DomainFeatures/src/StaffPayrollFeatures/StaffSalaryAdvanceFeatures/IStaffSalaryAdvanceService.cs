/*
 * Asynchronous contract for staff salary advances: listing, paging, lookup by advance id or staff
 * id, create, update, repayment changes and delete, each returning a Result.
 */
using Shared;
using Shared.Models;

namespace Domain.Features.StaffPayrollFeatures.StaffSalaryAdvanceFeatures;

public interface IStaffSalaryAdvanceService
{
    Task<Result<List<StaffSalaryAdvanceResponseModel>>> GetAllAsync();
    /// <summary>
    /// Paging yields summary models, while the other listings and lookups yield full advance
    /// models.
    /// </summary>
    Task<Result<PagingResponse<StaffSalaryAdvanceSummaryResponseModel>>> GetPagination(StaffSalaryAdvanceListRequestModel request);
    Task<Result<StaffSalaryAdvanceResponseModel>> GetByIdAsync(int id);
    Task<Result<List<StaffSalaryAdvanceResponseModel>>> GetByStaffIdAsync(int staffId);
    Task<Result<StaffSalaryAdvanceResponseModel>> CreateAsync(StaffSalaryAdvanceRequestModel request);
    Task<Result<StaffSalaryAdvanceResponseModel>> UpdateAsync(StaffSalaryAdvanceRequestModel request);
    Task<Result<StaffSalaryAdvanceResponseModel>> UpdateRepaymentAsync(StaffSalaryAdvanceRepaymentUpdateRequestModel request);
    Task<Result<StaffSalaryAdvanceResponseModel>> DeleteAsync(int id);
    /// <summary>
    /// Takes an employee id and a payroll month id and returns a deduction model rather than an
    /// advance model.
    /// </summary>
    Task<Result<StaffAdvanceDeductionResponseModel>> ProcessMonthlyAdvanceDeductionAsync(int employeeId, int payrollMonthId);
}
