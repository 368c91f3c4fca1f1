/*
 * Exposes NRC lookup data as POST actions: a combined lookup, state codes, townships for one
 * state, and the NRC types. Each action delegates to INrcService and returns through Execute.
 */
using Domain.Features.MasterSetupFeatures.NrcFeatures;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;

namespace Domain.Features.MasterSetupFeatures.NrcFeatures;

public class NrcController : BaseController
{
    private readonly INrcService _nrcService;

    public NrcController(IOptionsMonitor<CustomSettingModel> setting, INrcService nrcService) : base(setting)
    {
        _nrcService = nrcService;
    }

    [HttpPost("lookup")]
    public async Task<IActionResult> GetLookupAsync([FromBody] object request)
    {
        // Returns state codes and types together in one response, so a client needs one call
        // instead of two.
        var response = await _nrcService.GetLookupAsync();

        return Execute(response);
    }

    [HttpPost("states")]
    public async Task<IActionResult> GetStateCodesAsync([FromBody] object request)
    {
        var response = await _nrcService.GetStateCodesAsync();

        return Execute(response);
    }

    [HttpPost("townships")]
    public async Task<IActionResult> GetTownshipsAsync([FromBody] object request)
    {
        // Only StateCode is taken from the payload. If it is omitted it becomes 0, and the service
        // then matches rows whose NrcCode is 0.
        var requestModel = GetData<NrcTownshipRequestModel>();

        var response = await _nrcService.GetTownshipsAsync(requestModel.StateCode);

        return Execute(response);
    }

    [HttpPost("types")]
    public async Task<IActionResult> GetTypesAsync([FromBody] object request)
    {
        var response = await _nrcService.GetTypesAsync();

        return Execute(response);
    }
}
