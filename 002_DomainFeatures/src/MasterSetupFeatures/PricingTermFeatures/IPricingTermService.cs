/*
 * Contract for pricing terms keyed by int id. It offers an unpaged list, a paged list, read,
 * create, update and delete, and each call wraps its response in a Result.
 */
using Shared;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.PricingTermFeatures;

public interface IPricingTermService
{
    Task<Result<PricingTermResponseModel>> CreatePricingTermAsync(PricingTermRequestModel request);

    Task<Result<PricingTermResponseModel>> DeletePricingTermAsync(int id);

    Task<Result<List<PricingTermResponseModel>>> GetAllPricingTermsAsync();

    Task<Result<PricingTermResponseModel>> GetPricingTermByIdAsync(int id);

    Task<Result<PagingResponse<PricingTermResponseModel>>> GetPagination(PricingTermListRequestModel request);

    Task<Result<PricingTermResponseModel>> UpdatePricingTermAsync(PricingTermRequestModel request);
}
