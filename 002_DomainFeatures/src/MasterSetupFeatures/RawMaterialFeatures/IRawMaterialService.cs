/*
 * Contract for raw materials keyed by int id. It provides an unpaged list, a paged list, read,
 * create, update and delete, and each call returns its response inside a Result.
 */
using Shared;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.RawMaterialFeatures;

public interface IRawMaterialService
{
    Task<Result<RawMaterialResponseModel>> CreateRawMaterialAsync(RawMaterialRequestModel request);

    Task<Result<RawMaterialResponseModel>> DeleteRawMaterialAsync(int id);

    Task<Result<List<RawMaterialResponseModel>>> GetAllRawMaterialsAsync();

    Task<Result<PagingResponse<RawMaterialResponseModel>>> GetPagination(RawMaterialListRequestModel request);

    Task<Result<RawMaterialResponseModel>> GetRawMaterialByIdAsync(int id);

    Task<Result<RawMaterialResponseModel>> UpdateRawMaterialAsync(RawMaterialRequestModel request);
}
