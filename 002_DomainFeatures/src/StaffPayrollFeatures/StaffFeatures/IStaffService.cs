/*
 * Asynchronous create, read, update and delete contract for staff records, each returning a
 * Result. GetPagination returns a PagingResponse shaped by StaffListRequestModel, and DeleteAsync
 * returns the staff model for the given id.
 */
using Shared;
using Shared.Models;

namespace Domain.Features.StaffPayrollFeatures.StaffFeatures;

public interface IStaffService
{
    Task<Result<List<StaffResponseModel>>> GetAllAsync();
    Task<Result<PagingResponse<StaffResponseModel>>> GetPagination(StaffListRequestModel request);
    Task<Result<StaffResponseModel>> GetByIdAsync(int id);
    Task<Result<StaffResponseModel>> CreateAsync(StaffRequestModel request);
    Task<Result<StaffResponseModel>> UpdateAsync(StaffRequestModel request);
    Task<Result<StaffResponseModel>> DeleteAsync(int id);
}
