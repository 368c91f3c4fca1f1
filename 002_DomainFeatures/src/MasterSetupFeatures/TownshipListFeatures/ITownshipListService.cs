/*
 * Contract for township list entries keyed by int id. It provides an unpaged list, a paged list,
 * read, create, update and delete, and each call wraps its response model in a Result.
 */
using Shared;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.TownshipListFeatures;

public interface ITownshipListService
{
    Task<Result<TownshipListResponseModel>> CreateTownshipListAsync(TownshipListRequestModel request);

    Task<Result<TownshipListResponseModel>> DeleteTownshipListAsync(int id);

    Task<Result<List<TownshipListResponseModel>>> GetAllTownshipListsAsync();

    Task<Result<TownshipListResponseModel>> GetTownshipListByIdAsync(int id);

    Task<Result<PagingResponse<TownshipListResponseModel>>> GetPagination(TownshipListListRequestModel request);

    Task<Result<TownshipListResponseModel>> UpdateTownshipListAsync(TownshipListRequestModel request);
}
