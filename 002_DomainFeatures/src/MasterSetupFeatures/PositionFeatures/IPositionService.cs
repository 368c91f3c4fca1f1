/*
 * Contract for positions keyed by int id. Create, update, delete and read return the position
 * model inside a Result, and the listing calls return it unpaged or paged.
 */
using Shared;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.PositionFeatures;

public interface IPositionService
{
    Task<Result<PositionResponseModel>> CreateAsync(PositionRequestModel request);

    Task<Result<PositionResponseModel>> DeleteAsync(int id);

    Task<Result<List<PositionResponseModel>>> GetAllAsync();

    Task<Result<PositionResponseModel>> GetByIdAsync(int id);

    Task<Result<PagingResponse<PositionResponseModel>>> GetPagination(PositionListRequestModel request);

    Task<Result<PositionResponseModel>> UpdateAsync(PositionRequestModel request);
}
