/*
 * Contract for suppliers keyed by int id. Unlike most sibling services, the unpaged list takes a
 * SupplierGetAllRequestModel, so it accepts filter input.
 */
using Shared;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.SupplierFeatures;

public interface ISupplierService
{
    Task<Result<SupplierResponseModel>> CreateSupplierAsync(SupplierRequestModel request);

    Task<Result<SupplierResponseModel>> DeleteSupplierAsync(int id);

    Task<Result<List<SupplierResponseModel>>> GetAllSuppliersAsync(SupplierGetAllRequestModel request);

    Task<Result<SupplierResponseModel>> GetSupplierByIdAsync(int id);

    Task<Result<PagingResponse<SupplierResponseModel>>> GetPagination(SupplierListRequestModel request);

    Task<Result<SupplierResponseModel>> UpdateSupplierAsync(SupplierRequestModel request);
}
