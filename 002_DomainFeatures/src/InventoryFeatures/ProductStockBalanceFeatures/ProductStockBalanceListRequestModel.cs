/*
 * Filter and paging input for listing product stock balances, with a search keyword and a
 * deleted-row switch.
 */
using Shared;

namespace Domain.Features.InventoryFeatures.ProductStockBalanceFeatures;

public class ProductStockBalanceListRequestModel
{
    public string? SearchKeyword { get; set; }
    public bool IncludeDeleted { get; set; }

    public PageSettingModel PageSetting { get; set; } = new();
}
