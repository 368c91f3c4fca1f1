/*
 * Contract for purified water products keyed by int id. Besides CRUD and paging, it offers a
 * dropdown list that returns the lighter ProductLookupResponseModel instead of the full product
 * model.
 */
using Shared;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.PurifiedWaterProductFeatures;

public interface IPurifiedWaterProductService
{
    Task<Result<PurifiedWaterProductResponseModel>> CreateProductAsync(PurifiedWaterProductRequestModel request);

    Task<Result<PurifiedWaterProductResponseModel>> DeleteProductAsync(int id);

    Task<Result<List<PurifiedWaterProductResponseModel>>> GetAllProductsAsync();

    Task<Result<PurifiedWaterProductResponseModel>> GetProductByIdAsync(int id);

    Task<Result<PagingResponse<PurifiedWaterProductResponseModel>>> GetPagination(PurifiedWaterProductListRequestModel request);

    Task<Result<PurifiedWaterProductResponseModel>> UpdateProductAsync(PurifiedWaterProductRequestModel request);

    Task<Result<List<ProductLookupResponseModel>>> GetProductDropdownListAsync();
}
