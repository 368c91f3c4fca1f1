/*
 * Exposes raw-material adjustment operations over HTTP. Each action is a POST that reads its input
 * through the base class's GetData<T>() rather than from the bound request parameter, which is
 * never used. It then passes that input to IRmAdjustmentService and returns the service result
 * through Execute. The controller holds no state of its own besides the injected service, and the
 * settings monitor goes straight to the base constructor.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;
using Shared.Models;

namespace Domain.Features.InventoryFeatures.RmAdjustmentFeatures;

public class RmAdjustmentController : BaseController
{
    private readonly IRmAdjustmentService _rmAdjustmentService;

    public RmAdjustmentController(
        IOptionsMonitor<CustomSettingModel> setting,
        IRmAdjustmentService rmAdjustmentService) : base(setting)
    {
        _rmAdjustmentService = rmAdjustmentService;
    }

    #region GetAll
    /// <summary>
    /// The payload is read as a nullable search keyword string and handed as-is to GetListAsync.
    /// </summary>
    [HttpPost("GetAll")]
    public async Task<IActionResult> GetAllAsync([FromBody] object request)
    {
        string? searchKeyword = GetData<string>();
        var result = await _rmAdjustmentService.GetListAsync(searchKeyword);
        return Execute(result);
    }
    #endregion

    #region GetAllPaginated
    /// <summary>
    /// The route is written in lower camel case, unlike the others. ASP.NET Core route matching
    /// ignores case, so clients may call it either way.
    /// </summary>
    [HttpPost("getAllPaginated")]
    public async Task<IActionResult> GetAllPaginatedAsync([FromBody] object request)
    {
        var req = GetData<RmAdjustmentListRequestModel>();
        var result = await _rmAdjustmentService.GetPagination(req);
        return Execute(result);
    }
    #endregion

    #region GetById
    [HttpPost("GetById")]
    public async Task<IActionResult> GetByIdAsync([FromBody] object request)
    {
        // The payload is read as a bare int id.
        var id = GetData<int>();
        var result = await _rmAdjustmentService.GetByIdAsync(id);
        return Execute(result);
    }
    #endregion

    #region Create
    [HttpPost("Create")]
    public async Task<IActionResult> CreateAsync([FromBody] object request)
    {
        // Create and Update read the same request model. Any difference between them lies in the
        // service.
        var req = GetData<RmAdjustmentRequestModel>();
        var result = await _rmAdjustmentService.CreateAsync(req);
        return Execute(result);
    }
    #endregion

    #region Update
    [HttpPost("Update")]
    public async Task<IActionResult> UpdateAsync([FromBody] object request)
    {
        var req = GetData<RmAdjustmentRequestModel>();
        var result = await _rmAdjustmentService.UpdateAsync(req);
        return Execute(result);
    }
    #endregion

    #region Delete
    [HttpPost("Delete")]
    public async Task<IActionResult> DeleteAsync([FromBody] object request)
    {
        // Delete takes a bare int id, as GetById does.
        var id = GetData<int>();
        var result = await _rmAdjustmentService.DeleteAsync(id);
        return Execute(result);
    }
    #endregion

    #region GetPurchaseReceiptLookup
    [HttpPost("GetPurchaseReceiptLookup")]
    public async Task<IActionResult> GetPurchaseReceiptLookupAsync([FromBody] object request)
    {
        // Takes no input, so the request body is ignored entirely.
        var result = await _rmAdjustmentService.GetPurchaseReceiptLookupAsync();
        return Execute(result);
    }
    #endregion

    #region CreateReplacement
    [HttpPost("CreateReplacement")]
    public async Task<IActionResult> CreateReplacementAsync([FromBody] object request)
    {
        // Replacements use their own request model, separate from the adjustment create and update
        // model.
        var req = GetData<RmAdjustmentReplacementRequestModel>();
        var result = await _rmAdjustmentService.CreateReplacementAsync(req);
        return Execute(result);
    }
    #endregion

    #region GetReplacements
    [HttpPost("GetReplacements")]
    public async Task<IActionResult> GetReplacementsAsync([FromBody] object request)
    {
        // The payload is read as a bare int id and passed to GetReplacementsAsync.
        var id = GetData<int>();
        var result = await _rmAdjustmentService.GetReplacementsAsync(id);
        return Execute(result);
    }
    #endregion
}
