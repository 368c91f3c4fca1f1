/*
 * Asynchronous contract for staff job history entries: full and paged listings, lookup by id,
 * create, update, correct, delete and per-staff summaries, each returning a Result.
 */
using Shared;
using Shared.Models;

namespace Domain.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;

public interface IStaffJobHistoryService
{
    Task<Result<List<StaffJobHistoryResponseModel>>> GetAllAsync();
    Task<Result<PagingResponse<StaffJobHistoryResponseModel>>> GetPagination(StaffJobHistoryListRequestModel request);
    Task<Result<StaffJobHistoryResponseModel>> GetByIdAsync(int id);
    Task<Result<StaffJobHistoryResponseModel>> CreateAsync(StaffJobHistoryRequestModel request);
    Task<Result<StaffJobHistoryResponseModel>> UpdateAsync(StaffJobHistoryRequestModel request);
    /// <summary>
    /// Takes the same request model as UpdateAsync yet is declared as its own operation, so callers
    /// must choose between the two.
    /// </summary>
    Task<Result<StaffJobHistoryResponseModel>> CorrectAsync(StaffJobHistoryRequestModel request);
    Task<Result<StaffJobHistoryResponseModel>> DeleteAsync(int id);
    Task<Result<List<StaffJobHistoryStaffSummaryResponseModel>>> GetStaffSummariesAsync(StaffJobHistoryStaffSummaryListRequestModel request);
}
