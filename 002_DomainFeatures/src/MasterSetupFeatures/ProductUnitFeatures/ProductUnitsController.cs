using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.ProductUnitFeatures;

/// <summary>
/// ProductUnit API controller - provides endpoints for CRUD operations on ProductUnit master data.
/// </summary>
public class ProductUnitsController : BaseController
{
    private readonly IProductUnitService _unitService;

    /// <summary>
    /// Settings go to BaseController, and each action reads its payload through GetData instead of
    /// the bound dynamic parameter.
    /// </summary>
    public ProductUnitsController(IOptionsMonitor<CustomSettingModel> setting, IProductUnitService unitService) : base(setting)
    {
        _unitService = unitService;
    }

    /// <summary>
    /// Create a new product unit
    /// </summary>
    [HttpPost("Create")]
    public async Task<IActionResult> CreateUnitAsync([FromBody] dynamic request)
    {
        // The actual request model comes from GetData<T>(). The dynamic body parameter is never
        // read in these actions.
        var requestModel = GetData<ProductUnitRequestModel>();
        var result = await _unitService.CreateUnitAsync(requestModel);
        return Execute(result);
    }

    /// <summary>
    /// Update an existing product unit
    /// </summary>
    [HttpPost("Update")]
    public async Task<IActionResult> UpdateUnitAsync([FromBody] dynamic request)
    {
        var requestModel = GetData<ProductUnitRequestModel>();
        var result = await _unitService.UpdateUnitAsync(requestModel);
        return Execute(result);
    }

    /// <summary>
    /// Get a product unit by ID
    /// </summary>
    [HttpPost("GetById")]
    public async Task<IActionResult> GetUnitByIdAsync([FromBody] dynamic request)
    {
        // The payload is read as a single int id, not as an object that holds an id.
        var id = GetData<int>();
        var result = await _unitService.GetUnitByIdAsync(id);
        return Execute(result);
    }

    /// <summary>
    /// Get all product units
    /// </summary>
    [HttpPost("GetAll")]
    public async Task<IActionResult> GetAllUnitsAsync([FromBody] dynamic request)
    {
        // No payload is needed here. The body parameter is kept only so that all actions share the
        // same POST shape.
        var result = await _unitService.GetAllUnitsAsync();
        return Execute(result);
    }

    ///<summary>
    /// Get a paginated list of product units (SearchKeyword, IncludeDeleted, PageSetting).
    /// </summary>
    [HttpPost("getAllPaginated")]
    public async Task<IActionResult> GetAllUnitsPaginatedAsync([FromBody] dynamic request)
    {
        // The page, sort and filter settings, together with IncludeDeleted, are passed through to
        // the service.
        ProductUnitListRequestModel requestModel = GetData<ProductUnitListRequestModel>();
        var result = await _unitService.GetPagination(requestModel);
        return Execute(result);
    }

    /// <summary>
    /// Delete a product unit (soft delete)
    /// </summary>
    [HttpPost("Delete")]
    public async Task<IActionResult> DeleteUnitAsync([FromBody] dynamic request)
    {
        // Delete goes through a POST with the id as payload. The service marks the record as
        // deleted and does not remove it.
        var id = GetData<int>();
        var result = await _unitService.DeleteUnitAsync(id);
        return Execute(result);
    }

    /// <summary>
    /// Get a product unit lookup for dropdown use
    /// </summary>
    [HttpPost("lookup")]
    public async Task<IActionResult> GetUnitLookupAsync([FromBody] dynamic request)
    {
        var result = await _unitService.GetUnitDropdownListAsync();
        return Execute(result);
    }

    /// <summary>
    /// Get a product unit lookup filtered by type for dropdown use.
    /// </summary>
    [HttpPost("GetDropdownListByType")]
    public async Task<IActionResult> GetUnitsByTypeAsync([FromBody] dynamic request)
    {
        // The payload is expected to be a unit type string, such as an EnumUnitType name.
        var type = GetData<string>();
        var result = await _unitService.GetUnitDropdownListByTypeAsync(type);
        return Execute(result);
    }
}
