/*
 * Contract for product units keyed by int id. Besides CRUD and paging, it offers two dropdown
 * lists of UnitLookupResponseModel, one unfiltered and one filtered by a type string.
 */
using Shared;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.ProductUnitFeatures;

public interface IProductUnitService
{
    Task<Result<List<ProductUnitResponseModel>>> GetAllUnitsAsync();
    Task<Result<PagingResponse<ProductUnitResponseModel>>> GetPagination(ProductUnitListRequestModel request);
    Task<Result<ProductUnitResponseModel>> GetUnitByIdAsync(int id);
    Task<Result<ProductUnitResponseModel>> CreateUnitAsync(ProductUnitRequestModel request);
    Task<Result<ProductUnitResponseModel>> UpdateUnitAsync(ProductUnitRequestModel request);
    Task<Result<ProductUnitResponseModel>> DeleteUnitAsync(int id);
    Task<Result<List<UnitLookupResponseModel>>> GetUnitDropdownListAsync();
    Task<Result<List<UnitLookupResponseModel>>> GetUnitDropdownListByTypeAsync(string type);
}
