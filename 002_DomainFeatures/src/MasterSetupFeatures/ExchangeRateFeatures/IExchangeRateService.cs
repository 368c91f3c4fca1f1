/*
 * Contract for exchange rates keyed by int id. It provides an unpaged list, a paged list, read,
 * create, update and delete, and each call returns a Result of the response model or of a
 * PagingResponse.
 */
using Shared;
using Shared.Models;
using Database;

namespace Domain.Features.MasterSetupFeatures.ExchangeRateFeatures;

public interface IExchangeRateService
{
    Task<Result<ExchangeRateResponseModel>> CreateExchangeRateAsync(ExchangeRateRequestModel request);

    Task<Result<ExchangeRateResponseModel>> DeleteExchangeRateAsync(int id);

    Task<Result<List<ExchangeRateResponseModel>>> GetAllExchangeRatesAsync();

    Task<Result<ExchangeRateResponseModel>> GetExchangeRateByIdAsync(int id);

    Task<Result<PagingResponse<ExchangeRateResponseModel>>> GetPagination(ExchangeRateListRequestModel request);

    Task<Result<ExchangeRateResponseModel>> UpdateExchangeRateAsync(ExchangeRateRequestModel request);
}
