/*
 * Contract for purchase receipts. Both calls return a receipt summary for a purchase, one given
 * the purchase id and one after recording a receipt.
 */
using Shared;

namespace Domain.Features.InventoryFeatures.RmPurchaseReceiptFeatures;

public interface IRmPurchaseReceiptService
{
    Task<Result<RmPurchaseReceiptSummaryResponseModel>> GetSummaryAsync(int rmPurchaseId);
    Task<Result<RmPurchaseReceiptSummaryResponseModel>> CreateReceiptAsync(RmPurchaseReceiptRequestModel request);
}
