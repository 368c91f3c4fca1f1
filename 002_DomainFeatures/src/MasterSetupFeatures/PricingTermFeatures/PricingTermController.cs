using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;

namespace Domain.Features.MasterSetupFeatures.PricingTermFeatures;
/// <summary>
/// PricingTerm controller - Handles pricing term management operations
/// </summary>
public class PricingTermController : BaseController
{
    IPricingTermService _pricingTermService;

    /// <summary>
    /// The settings monitor is passed to BaseController, which GetData and Execute depend on.
    /// </summary>
    public PricingTermController(IOptionsMonitor<CustomSettingModel> setting, IPricingTermService pricingTermService) : base(setting)
    {
        _pricingTermService = pricingTermService;
    }

    /// <summary>
    /// Creates a new pricing term
    /// </summary>
    /// <param name="request">The pricing term request</param>
    /// <returns>Created pricing term response</returns>
    [HttpPost("Create")]
    public async Task<IActionResult> CreatePricingTermAsync([FromBody] object request)
    {
        // The [FromBody] parameter is never read; the payload is taken through GetData, so the
        // request model's validation attributes are not checked by model binding here.
        var req = GetData<PricingTermRequestModel>();
        var result = await _pricingTermService.CreatePricingTermAsync(req);
        // Execute turns the service result into the HTTP response, so status handling lives in the
        // service result rather than here.
        return Execute(result);
    }

    /// <summary>
    /// Updates an existing pricing term
    /// </summary>
    /// <param name="request">The pricing term request with updated data</param>
    /// <returns>Updated pricing term response</returns>
    [HttpPost("Update")]
    public async Task<IActionResult> UpdatePricingTermAsync([FromBody] object request)
    {
        var req = GetData<PricingTermRequestModel>();
        var result = await _pricingTermService.UpdatePricingTermAsync(req);
        return Execute(result);
    }

    /// <summary>
    /// Gets a pricing term by ID
    /// </summary>
    /// <param name="request">The pricing term ID</param>
    /// <returns>Pricing term response</returns>
    [HttpPost("GetById")]
    public async Task<IActionResult> GetPricingTermByIdAsync([FromBody] object request)
    {
        // The body is read as a bare integer id, not an object wrapping it.
        var req = GetData<int>();
        var result = await _pricingTermService.GetPricingTermByIdAsync(req);
        return Execute(result);
    }

    /// <summary>
    /// Gets all pricing terms
    /// </summary>
    /// <returns>List of pricing term responses</returns>
    [HttpPost("GetAll")]
    public async Task<IActionResult> GetAllPricingTermsAsync([FromBody] object request)
    {
        // The body is accepted only to keep the POST signature uniform; it has no effect on the
        // result.
        var result = await _pricingTermService.GetAllPricingTermsAsync();
        return Execute(result);
    }

    /// <summary>
    /// Gets pricing terms with pagination
    /// </summary>
    /// <param name="request">The pagination request</param>
    /// <returns>Paginated list of pricing term responses</returns>
    [HttpPost("getAllPaginated")]
    public async Task<IActionResult> GetAllPricingTermsPaginatedAsync([FromBody] object request)
    {
        // PageSetting defaults to a new PageSettingModel, so a request that omits it still yields
        // a non-null page setting.
        var req = GetData<PricingTermListRequestModel>();
        var result = await _pricingTermService.GetPagination(req);
        return Execute(result);
    }

    /// <summary>
    /// Deletes a pricing term by ID
    /// </summary>
    /// <param name="request">The pricing term ID</param>
    /// <returns>Deleted pricing term response</returns>
    [HttpPost("Delete")]
    public async Task<IActionResult> DeletePricingTermAsync([FromBody] object request)
    {
        // Same bare integer id shape as GetById.
        var req = GetData<int>();
        var result = await _pricingTermService.DeletePricingTermAsync(req);
        return Execute(result);
    }
}
