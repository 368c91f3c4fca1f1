/*
 * Exposes a POST action that previews the next serial code for a prefix without advancing its
 * counter, though an unknown prefix gets a new tracker row created.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;

namespace Domain.Features.SerialTrackerFeatures;

public class SerialTrackerController(IOptionsMonitor<CustomSettingModel> setting, ISerialTrackerService serialTrackerService) : BaseController(setting)
{
    [HttpPost("GetNextCode")]
    public async Task<IActionResult> GetNextCodeAsync([FromBody] object request)
    {
        string prefix = GetData<string>();
        var result = await serialTrackerService.GetNextCodeAsync(prefix);
        return Execute(result);
    }
}
