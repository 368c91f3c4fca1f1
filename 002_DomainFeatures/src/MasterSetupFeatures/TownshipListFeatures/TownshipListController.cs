/*
 * Exposes township list operations as POST endpoints, each handing the request payload to
 * ITownshipListService and turning the returned Result into an HTTP response through the base
 * controller's Execute. Every action reads its input through GetData<T>() and not from its bound
 * request parameter, so the type passed to GetData decides what the payload must contain.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.TownshipListFeatures;

/// <summary>
/// မြို့နယ်စာရင်း Controller
/// </summary>
public class TownshipListController : BaseController
{
    /// <summary>
    /// Injected service that does all the township work; the controller only routes calls to it.
    /// </summary>
    private readonly ITownshipListService _townshipListService;

    public TownshipListController(IOptionsMonitor<CustomSettingModel> setting, ITownshipListService townshipListService)
        : base(setting)
    {
        _townshipListService = townshipListService;
    }

    /// <summary>Create a new township</summary>
    [HttpPost("Create")]
    public async Task<IActionResult> CreateTownshipListAsync([FromBody] object request)
    {
        // Create and Update both read the same TownshipListRequestModel shape, so one payload
        // format serves both.
        var req = GetData<TownshipListRequestModel>();
        var result = await _townshipListService.CreateTownshipListAsync(req);
        return Execute(result);
    }

    /// <summary>Update an existing township</summary>
    [HttpPost("Update")]
    public async Task<IActionResult> UpdateTownshipListAsync([FromBody] object request)
    {
        var req = GetData<TownshipListRequestModel>();
        var result = await _townshipListService.UpdateTownshipListAsync(req);
        return Execute(result);
    }

    /// <summary>Get township by ID</summary>
    [HttpPost("GetById")]
    public async Task<IActionResult> GetTownshipListByIdAsync([FromBody] object request)
    {
        // The payload here is a bare integer id, not an object wrapping it.
        var id = GetData<int>();
        var result = await _townshipListService.GetTownshipListByIdAsync(id);
        return Execute(result);
    }

    /// <summary>Get all townships</summary>
    [HttpPost("GetAll")]
    public async Task<IActionResult> GetAllTownshipListsAsync([FromBody] object request)
    {
        var result = await _townshipListService.GetAllTownshipListsAsync();
        return Execute(result);
    }

    /// <summary>Get townships with pagination, search, and sort</summary>
    [HttpPost("getAllPaginated")]
    public async Task<IActionResult> GetAllTownshipListsPaginatedAsync([FromBody] object request)
    {
        // The paginated list takes its own list request model, which carries the paging, search
        // and sort settings for the service.
        var req = GetData<TownshipListListRequestModel>();
        var result = await _townshipListService.GetPagination(req);
        return Execute(result);
    }

    /// <summary>Delete a township (soft-delete)</summary>
    [HttpPost("Delete")]
    public async Task<IActionResult> DeleteTownshipListAsync([FromBody] object request)
    {
        // The service does the delete; the endpoint itself sends only the id.
        var id = GetData<int>();
        var result = await _townshipListService.DeleteTownshipListAsync(id);
        return Execute(result);
    }
}
