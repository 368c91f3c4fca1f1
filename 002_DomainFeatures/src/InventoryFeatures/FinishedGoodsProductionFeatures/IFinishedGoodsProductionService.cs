/*
 * Contract for finished-goods production records. Alongside list, paging, read, create and update,
 * it exposes the raw-material consumptions recorded for a production and the raw material issues
 * that can be drawn on. For that it reuses RawMaterialIssueResponseModel from the raw material
 * issue feature.
 */
using Shared;
using Shared.Models;
using Domain.Features.InventoryFeatures.RawMaterialIssueFeatures;

namespace Domain.Features.InventoryFeatures.FinishedGoodsProductionFeatures;

public interface IFinishedGoodsProductionService
{
    Task<Result<List<FinishedGoodsProductionResponseModel>>> GetListAsync(string searchTerm);
    Task<Result<PagingResponse<FinishedGoodsProductionResponseModel>>> GetPagination(FinishedGoodsProductionListRequestModel request);
    Task<Result<FinishedGoodsProductionResponseModel>> GetByIdAsync(int id);
    /// <summary>
    /// Looks up consumption rows by the production's int id.
    /// </summary>
    Task<Result<List<ProductionRmConsumptionResponseModel>>> GetConsumptionsAsync(int productionId);
    /// <summary>
    /// The product filter is nullable, so callers may omit it.
    /// </summary>
    Task<Result<List<RawMaterialIssueResponseModel>>> GetAvailableRawMaterialIssuesAsync(int? productId);
    Task<Result<FinishedGoodsProductionResponseModel>> CreateProductionAsync(FinishedGoodsProductionRequestModel request);
    Task<Result<FinishedGoodsProductionResponseModel>> UpdateProductionAsync(FinishedGoodsProductionRequestModel request);
}
