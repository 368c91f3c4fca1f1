/*
 * Exposes POST endpoints to create, update, read, list and soft-delete attendance bonus rules.
 * Each action gets its input from BaseController.GetData, passes it to
 * IAttendanceBonusSettingService and returns the Result through Execute.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;

namespace Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;

public class AttendanceBonusSettingController(IOptionsMonitor<CustomSettingModel> setting, IAttendanceBonusSettingService attendanceBonusSettingService) : BaseController(setting)
{
    /// <summary>
    /// The service validates the request, moves the month to its first day and rejects a second
    /// rule for that month, returning the existing rule with the error.
    /// </summary>
    [HttpPost("Create")]
    public async Task<IActionResult> CreateAsync([FromBody] object request)
    {
        var data = GetData<AttendanceBonusSettingRequestModel>();
        var result = await attendanceBonusSettingService.CreateAsync(data);
        return Execute(result);
    }

    [HttpPost("Update")]
    public async Task<IActionResult> UpdateAsync([FromBody] object request)
    {
        // The payload's Id selects the rule to change, and moving it onto a month that another
        // rule already holds is refused.
        var data = GetData<AttendanceBonusSettingRequestModel>();
        var result = await attendanceBonusSettingService.UpdateAsync(data);
        return Execute(result);
    }

    [HttpPost("GetById")]
    public async Task<IActionResult> GetByIdAsync([FromBody] object request)
    {
        var id = GetData<int>();
        var result = await attendanceBonusSettingService.GetByIdAsync(id);
        return Execute(result);
    }

    [HttpPost("GetAll")]
    public async Task<IActionResult> GetAllAsync([FromBody] object request)
    {
        // Reads no input; rules come back newest month first, each marked Scheduled, InForce or
        // Superseded.
        var result = await attendanceBonusSettingService.GetAllAsync();
        return Execute(result);
    }

    [HttpPost("Delete")]
    public async Task<IActionResult> DeleteAsync([FromBody] object request)
    {
        // The service refuses to delete the rule in force today and soft-deletes any other rule.
        var id = GetData<int>();
        var result = await attendanceBonusSettingService.DeleteAsync(id);
        return Execute(result);
    }
}
