/*
 * Contract for fetching a staff lookup list, wrapped in a Result.
 */
using Shared;

namespace Domain.Features.StaffPayrollFeatures.StaffFeatures;

public interface IStaffLookupService
{
    Task<Result<List<StaffLookupResponseModel>>> GetStaffLookupAsync();
}
