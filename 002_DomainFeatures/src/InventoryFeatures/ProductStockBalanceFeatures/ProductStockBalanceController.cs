/*
 * Exposes POST endpoints for product stock balances. Each action reads its typed payload through
 * GetData, awaits one IProductStockBalanceService call and hands the service Result to Execute,
 * which forms the HTTP response.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;

namespace Domain.Features.InventoryFeatures.ProductStockBalanceFeatures;

public class ProductStockBalanceController : BaseController
{
    /// <summary>
    /// Injected service that does all the stock balance work; the controller keeps no state of its
    /// own.
    /// </summary>
    private readonly IProductStockBalanceService _productStockBalanceService;

    public ProductStockBalanceController(
        IOptionsMonitor<CustomSettingModel> setting,
        IProductStockBalanceService productStockBalanceService)
        : base(setting)
    {
        _productStockBalanceService = productStockBalanceService;
    }

    [HttpPost("GetAll")]
    public async Task<IActionResult> GetAllProductStockBalancesAsync([FromBody] object request)
    {
        var result = await _productStockBalanceService.GetAllProductStockBalancesAsync();
        return Execute(result);
    }

    [HttpPost("getAllPaginated")]
    public async Task<IActionResult> GetAllProductStockBalancesPaginatedAsync([FromBody] object request)
    {
        // The list model carries the search keyword, the deleted-row switch and PageSetting, which
        // the service uses for paging.
        var req = GetData<ProductStockBalanceListRequestModel>();
        var result = await _productStockBalanceService.GetPagination(req);
        return Execute(result);
    }

    [HttpPost("RecordDamage")]
    public async Task<IActionResult> RecordManualDamageAsync([FromBody] object request)
    {
        // The damage request is passed as is to RecordManualDamageAsync, and the controller runs
        // no checks of its own.
        var req = GetData<ProductManualDamageRequestModel>();
        var result = await _productStockBalanceService.RecordManualDamageAsync(req);
        return Execute(result);
    }
}
