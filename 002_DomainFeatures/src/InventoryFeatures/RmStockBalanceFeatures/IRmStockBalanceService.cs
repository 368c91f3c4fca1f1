using Shared;
using Shared.Models;

namespace Domain.Features.InventoryFeatures.RmStockBalanceFeatures;

/// <summary>
/// Contract for raw-material stock balances: an unpaged list, a paged list and manual damage
/// recording. RmStockStatus holds three stock-level labels.
/// </summary>
public interface IRmStockBalanceService
{
    Task<Result<List<RmStockBalanceResponseModel>>> GetAllRmStockBalancesAsync();
    Task<Result<PagingResponse<RmStockBalanceResponseModel>>> GetPagination(RmStockBalanceListRequestModel request);
    Task<Result<RmManualDamageResponseModel>> RecordManualDamageAsync(RmManualDamageRequestModel request);
}

/// <summary>
/// Display-text values for out of stock, low and plenty. Compare against these constants rather
/// than retyping the strings.
/// </summary>
public static class RmStockStatus
{
    public const string OutOfStock = "ပြတ်လပ်";
    public const string Low = "နည်းပါး";
    public const string Plenty = "များပြား";
}
