/*
 * Contract for product stock balances. It offers an unpaged list, a paged list, and recording of
 * manual damage, which returns its own damage response model.
 */
using Shared;
using Shared.Models;

namespace Domain.Features.InventoryFeatures.ProductStockBalanceFeatures;

public interface IProductStockBalanceService
{
    Task<Result<List<ProductStockBalanceResponseModel>>> GetAllProductStockBalancesAsync();
    Task<Result<PagingResponse<ProductStockBalanceResponseModel>>> GetPagination(ProductStockBalanceListRequestModel request);
    Task<Result<ProductManualDamageResponseModel>> RecordManualDamageAsync(ProductManualDamageRequestModel request);
}
