/*
 * Exposes raw-material purchase operations as POST endpoints and hands each one to the injected
 * purchase service. Every action first reads its typed input through GetData, then awaits the
 * matching service method. It then passes the returned result to Execute to build the HTTP
 * response. Create and Update take a full purchase request model. GetById and Delete take a bare
 * integer id, and the paginated list takes a list request model.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;

namespace Domain.Features.InventoryFeatures.RmPurchaseFeatures;

public class RmPurchaseController : BaseController
{
    /// <summary>
    /// Purchase service injected by the container; every action delegates its work to it and holds
    /// no state of its own.
    /// </summary>
    private readonly IRmPurchaseService _rmPurchaseService;
    public RmPurchaseController(
        IOptionsMonitor<CustomSettingModel> setting,
        IRmPurchaseService rmPurchaseService) : base(setting)
    {
        _rmPurchaseService = rmPurchaseService;
    }

    [HttpPost("Create")]
    public async Task<IActionResult> CreateRmPurchaseAsync([FromBody] object request)
    {
        RmPurchaseRequestModel reqModel = this.GetData<RmPurchaseRequestModel>();
        var result = await _rmPurchaseService.CreateRmPurchaseAsync(reqModel);
        return Execute(result);
    }

    [HttpPost("Update")]
    public async Task<IActionResult> UpdateRmPurchaseAsync([FromBody] object request)
    {
        RmPurchaseRequestModel reqModel = this.GetData<RmPurchaseRequestModel>();
        var result = await _rmPurchaseService.UpdateRmPurchaseAsync(reqModel);
        return Execute(result);
    }

    [HttpPost("GetById")]
    public async Task<IActionResult> GetRmPurchaseByIdAsync([FromBody] object request)
    {
        // The id arrives as a plain integer rather than a wrapper object, so the body carries the
        // id value alone.
        int reqModel = this.GetData<int>();
        var result = await _rmPurchaseService.GetRmPurchaseByIdAsync(reqModel);
        return Execute(result);
    }

    [HttpPost("getAllPaginated")]
    public async Task<IActionResult> GetAllRmPurchasesPaginatedAsync([FromBody] object request)
    {
        RmPurchaseListRequestModel reqModel = this.GetData<RmPurchaseListRequestModel>();
        // Paging and filtering are carried in RmPurchaseListRequestModel and handled entirely by
        // the service's GetPagination.
        var result = await _rmPurchaseService.GetPagination(reqModel);
        return Execute(result);
    }

    [HttpPost("Delete")]
    public async Task<IActionResult> DeleteRmPurchaseAsync([FromBody] object request)
    {
        int reqModel = this.GetData<int>();
        var result = await _rmPurchaseService.DeleteRmPurchaseAsync(reqModel);
        return Execute(result);
    }
}
