/*
 * Contract for raw-material adjustments. Alongside CRUD and paging, it offers a lookup of purchase
 * receipts, and it handles replacements that are created against an adjustment and listed per
 * adjustment id. RmAdjustmentStatus holds the status strings.
 */
using Shared;
using Shared.Models;

namespace Domain.Features.InventoryFeatures.RmAdjustmentFeatures;

public interface IRmAdjustmentService
{
    Task<Result<List<RmAdjustmentResponseModel>>> GetListAsync(string searchTerm);
    Task<Result<PagingResponse<RmAdjustmentResponseModel>>> GetPagination(RmAdjustmentListRequestModel request);
    Task<Result<RmAdjustmentResponseModel>> GetByIdAsync(int id);
    Task<Result<RmAdjustmentResponseModel>> CreateAsync(RmAdjustmentRequestModel request);
    Task<Result<RmAdjustmentResponseModel>> UpdateAsync(RmAdjustmentRequestModel request);
    Task<Result<bool>> DeleteAsync(int id);
    Task<Result<List<RmPurchaseReceiptLookupResponseModel>>> GetPurchaseReceiptLookupAsync();
    /// <summary>
    /// A replacement is created through its own request model, but the call returns the parent
    /// adjustment's response model.
    /// </summary>
    Task<Result<RmAdjustmentResponseModel>> CreateReplacementAsync(RmAdjustmentReplacementRequestModel request);
    Task<Result<List<RmAdjustmentReplacementResponseModel>>> GetReplacementsAsync(int rmAdjustmentId);
}

/// <summary>
/// Upper-case status values: Pending, Returned and Completed.
/// </summary>
public static class RmAdjustmentStatus
{
    public const string Pending = "PENDING";
    public const string Returned = "RETURNED";
    public const string Completed = "COMPLETED";
}
