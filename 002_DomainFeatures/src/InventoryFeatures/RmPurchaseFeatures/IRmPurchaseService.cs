/*
 * Contract for raw-material purchases keyed by int id, with CRUD and paging. Two constant classes
 * hold the upper-case strings for payment state and order state, which are tracked as separate
 * values.
 */
using Shared;
using Shared.Models;

namespace Domain.Features.InventoryFeatures.RmPurchaseFeatures;

public interface IRmPurchaseService
{
    Task<Result<RmPurchaseResponseModel>> CreateRmPurchaseAsync(RmPurchaseRequestModel request);
    Task<Result<RmPurchaseResponseModel>> UpdateRmPurchaseAsync(RmPurchaseRequestModel request);
    Task<Result<RmPurchaseResponseModel>> DeleteRmPurchaseAsync(int id);
    Task<Result<RmPurchaseResponseModel>> GetRmPurchaseByIdAsync(int id);
    Task<Result<PagingResponse<RmPurchaseResponseModel>>> GetPagination(RmPurchaseListRequestModel request);
}

/// <summary>
/// Payment progress: unpaid, partially paid or paid. The middle value uses an underscore.
/// </summary>
public static class RmPurchasePaymentStatus
{
    public const string Unpaid = "UNPAID";
    public const string PartiallyPaid = "PARTIALLY_PAID";
    public const string Paid = "PAID";
}

/// <summary>
/// Order lifecycle: ordered, received or cancelled.
/// </summary>
public static class RmPurchaseStatus
{
    public const string Ordered = "ORDERED";
    public const string Received = "RECEIVED";
    public const string Cancelled = "CANCELLED";
}
