/*
 * Exposes staff job history operations as POST endpoints. Each action reads its typed input
 * through the base class's GetData, awaits exactly one call on the injected service, and hands
 * that result to the base class's Execute to build the HTTP response. The controller holds no
 * state of its own beyond the service reference, so actions do not depend on one another or on
 * call order.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;
using Shared.Models;

namespace Domain.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;

public class StaffJobHistoryController : BaseController
{
    /// <summary>
    /// Injected per construction; every action delegates its work to this service.
    /// </summary>
    private readonly IStaffJobHistoryService _service;

    /// <summary>
    /// The settings monitor is passed straight to the base controller; this class never reads it.
    /// </summary>
    public StaffJobHistoryController(
        IOptionsMonitor<CustomSettingModel> setting,
        IStaffJobHistoryService service) : base(setting)
    {
        _service = service;
    }

    [HttpPost("Create")]
    public async Task<IActionResult> CreateAsync([FromBody] object request)
    {
        var data = GetData<StaffJobHistoryRequestModel>();
        var result = await _service.CreateAsync(data);

        return Execute(result);
    }

    [HttpPost("Update")]
    public async Task<IActionResult> UpdateAsync([FromBody] object request)
    {
        var data = GetData<StaffJobHistoryRequestModel>();
        var result = await _service.UpdateAsync(data);

        return Execute(result);
    }

    [HttpPost("Correct")]
    public async Task<IActionResult> CorrectAsync([FromBody] object request)
    {
        var data = GetData<StaffJobHistoryRequestModel>();
        // Correct takes the same request model as Create and Update; how a correction differs from
        // an update is decided inside the service.
        var result = await _service.CorrectAsync(data);

        return Execute(result);
    }

    [HttpPost("GetById")]
    public async Task<IActionResult> GetByIdAsync([FromBody] object request)
    {
        // The payload is read as a bare integer identifier rather than a model.
        var data = GetData<int>();
        var result = await _service.GetByIdAsync(data);

        return Execute(result);
    }

    [HttpPost("GetAll")]
    public async Task<IActionResult> GetAllAsync([FromBody] object request)
    {
        // GetAll reads no input at all and returns the service's full list.
        var result = await _service.GetAllAsync();

        return Execute(result);
    }

    [HttpPost("getAllPaginated")]
    public async Task<IActionResult> GetAllPaginatedAsync([FromBody] object request)
    {
        // Paging and filter values come from the list request model and go to GetPagination.
        var data = GetData<StaffJobHistoryListRequestModel>();
        var result = await _service.GetPagination(data);

        return Execute(result);
    }

    [HttpPost("Delete")]
    public async Task<IActionResult> DeleteAsync([FromBody] object request)
    {
        var data = GetData<int>();
        var result = await _service.DeleteAsync(data);

        return Execute(result);
    }

    [HttpPost("GetStaffSummaries")]
    public async Task<IActionResult> GetStaffSummariesAsync([FromBody] object request)
    {
        var data = GetData<StaffJobHistoryStaffSummaryListRequestModel>();
        var result = await _service.GetStaffSummariesAsync(data);

        return Execute(result);
    }
}
