/*
 * Exposes position create, update, get-by-id, list, paged-list and delete endpoints as POST
 * actions. Each action reads its input through GetData, calls IPositionService, and returns the
 * service's Result through Execute, which turns duplicate and not-found results into responses.
 */
using Domain.Features.MasterSetupFeatures.PositionFeatures;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;

namespace Domain.Features.MasterSetupFeatures.PositionFeatures;

public class PositionController : BaseController
{
    private readonly IPositionService _positionService;

    public PositionController(IOptionsMonitor<CustomSettingModel> setting, IPositionService positionService) : base(setting)
    {
        _positionService = positionService;
    }

    [HttpPost("Create")]
    public async Task<IActionResult> CreateAsync([FromBody] object request)
    {
        // Create and Update read the same model. The service uses its Id on update to find the
        // row, and on both paths to exclude that row from the duplicate-name check.
        var requestModel = GetData<PositionRequestModel>();

        var response = await _positionService.CreateAsync(requestModel);

        return Execute(response);
    }

    [HttpPost("Update")]
    public async Task<IActionResult> UpdateAsync([FromBody] object request)
    {
        var requestModel = GetData<PositionRequestModel>();

        var response = await _positionService.UpdateAsync(requestModel);

        return Execute(response);
    }

    [HttpPost("GetById")]
    public async Task<IActionResult> GetByIdAsync([FromBody] object request)
    {
        // The payload is read as a bare int id. Rows whose DelFlg is set come back as not found.
        var id = GetData<int>();

        var response = await _positionService.GetByIdAsync(id);

        return Execute(response);
    }

    [HttpPost("GetAll")]
    public async Task<IActionResult> GetAllAsync([FromBody] object request)
    {
        // Returns only rows that are not deleted, ordered by PositionName.
        var response = await _positionService.GetAllAsync();

        return Execute(response);
    }

    [HttpPost("getAllPaginated")]
    public async Task<IActionResult> GetAllPaginatedAsync([FromBody] object request)
    {
        // The page settings drive search, sort and paging in the service. IncludeDeleted decides
        // whether deleted rows appear.
        var requestModel = GetData<PositionListRequestModel>();

        var response = await _positionService.GetPagination(requestModel);

        return Execute(response);
    }

    [HttpPost("Delete")]
    public async Task<IActionResult> DeleteAsync([FromBody] object request)
    {
        // Performs a soft delete. A second delete of the same id returns not found because the row
        // is already flagged.
        var id = GetData<int>();

        var response = await _positionService.DeleteAsync(id);

        return Execute(response);
    }
}
