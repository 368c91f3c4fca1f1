/*
 * Exposes raw-material stock balance queries, manual damage recording, ledger lookup and a ledger
 * rebuild as POST endpoints. Each action hands off to IRmStockBalanceService or
 * IRmStockLedgerService and passes the returned result to the base controller's Execute, typed
 * with the payload that service returns. Where typed input is needed, it comes from the base
 * GetData call rather than from the bound body parameter.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;
using Shared.Models;

namespace Domain.Features.InventoryFeatures.RmStockBalanceFeatures;

public class RmStockBalanceController : BaseController
{
    /// <summary>
    /// Handles the full balance list, the paged list and damage recording.
    /// </summary>
    private readonly IRmStockBalanceService _rmStockBalanceService;
    /// <summary>
    /// Handles ledger reads and the rebuild; RmStockBalanceService also posts damage movements
    /// through this same interface.
    /// </summary>
    private readonly IRmStockLedgerService _rmStockLedgerService;

    public RmStockBalanceController(
        IOptionsMonitor<CustomSettingModel> setting,
        IRmStockBalanceService rmStockBalanceService,
        IRmStockLedgerService rmStockLedgerService) : base(setting)
    {
        _rmStockBalanceService = rmStockBalanceService;
        _rmStockLedgerService = rmStockLedgerService;
    }

    #region QUERY REQUEST
    [HttpPost("GetAll")]
    public async Task<IActionResult> GetAllRmStockBalancesAsync([FromBody] object request)
    {
        var serviceResult = await _rmStockBalanceService.GetAllRmStockBalancesAsync();
        // The type argument given to Execute must match the service's Result payload type, here
        // the unpaged list.
        return Execute<List<RmStockBalanceResponseModel>>(serviceResult);
    }

    [HttpPost("getAllPaginated")]
    public async Task<IActionResult> GetAllRmStockBalancesPaginatedAsync([FromBody] object request)
    {
        var data = GetData<RmStockBalanceListRequestModel>();
        var serviceResult = await _rmStockBalanceService.GetPagination(data);

        return Execute<PagingResponse<RmStockBalanceResponseModel>>(serviceResult);
    }

    [HttpPost("RecordDamage")]
    public async Task<IActionResult> RecordManualDamageAsync([FromBody] object request)
    {
        var data = GetData<RmManualDamageRequestModel>();
        var serviceResult = await _rmStockBalanceService.RecordManualDamageAsync(data);

        return Execute<RmManualDamageResponseModel>(serviceResult);
    }

    [HttpPost("GetLedger")]
    public async Task<IActionResult> GetLedgerAsync([FromBody] object request)
    {
        // The ledger filter is read as RmStockLedgerRequestModel: raw material, optional movement
        // type and optional date range.
        var data = GetData<RmStockLedgerRequestModel>();
        var serviceResult = await _rmStockLedgerService.GetLedgerAsync(data);
        return Execute<List<RmStockLedgerResponseModel>>(serviceResult);
    }

    [HttpPost("Rebuild")]
    public async Task<IActionResult> RebuildAsync([FromBody] object request)
    {
        // Rebuild takes no request data; the int carried by the rebuild result is passed back
        // unchanged.
        var serviceResult = await _rmStockLedgerService.RebuildAllAsync();
        return Execute<int>(serviceResult);
    }
    #endregion
}
