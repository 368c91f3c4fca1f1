/*
 * Contract for raw material issues keyed by int id. Unlike the sibling services that return the
 * deleted model, DeleteAsync returns only a Result of bool.
 */
using Shared;
using Shared.Models;

namespace Domain.Features.InventoryFeatures.RawMaterialIssueFeatures;

public interface IRawMaterialIssueService
{
    Task<Result<List<RawMaterialIssueResponseModel>>> GetListAsync(string searchTerm);
    Task<Result<PagingResponse<RawMaterialIssueResponseModel>>> GetPagination(RawMaterialIssueListRequestModel request);
    Task<Result<RawMaterialIssueResponseModel>> GetByIdAsync(int id);
    Task<Result<RawMaterialIssueResponseModel>> CreateAsync(RawMaterialIssueRequestModel request);
    Task<Result<RawMaterialIssueResponseModel>> UpdateAsync(RawMaterialIssueRequestModel request);
    Task<Result<bool>> DeleteAsync(int id);
    /// <summary>
    /// Returns the current stock of one raw material as a decimal inside a Result.
    /// </summary>
    Task<Result<decimal>> GetCurrentStockAsync(int rawMaterialId);
}
