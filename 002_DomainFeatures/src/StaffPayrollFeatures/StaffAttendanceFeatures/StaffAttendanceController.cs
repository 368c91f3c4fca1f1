/*
 * Serves staff attendance over HTTP POST: the weekly grid, the monthly payroll summary, batch
 * marking and per-staff detail. Each action gets its typed request from the base class's GetData,
 * passes it to the injected IStaffAttendanceService, and returns the service result through the
 * base Execute, so no attendance logic lives here.
 */
using Domain.Features.StaffPayrollFeatures.StaffAttendanceFeatures;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;
using Shared.Models;
using System;
using System.Threading.Tasks;

namespace Domain.Features.StaffPayrollFeatures.StaffAttendanceFeatures;

public class StaffAttendanceController : BaseController
{
    /// <summary>
    /// The injected service does all the attendance work, and the controller only adapts requests
    /// and results.
    /// </summary>
    private readonly IStaffAttendanceService _staffAttendanceService;

    public StaffAttendanceController(IOptionsMonitor<CustomSettingModel> setting, IStaffAttendanceService staffAttendanceService)
        : base(setting)
    {
        _staffAttendanceService = staffAttendanceService;
    }

    [HttpPost("GetWeeklyGrid")]
    public async Task<IActionResult> GetWeeklyGridAsync([FromBody] object request)
    {
        // The typed model comes from GetData rather than from the parameter bound by [FromBody],
        // and that parameter is not read in any action.
        var req = GetData<StaffAttendanceGridRequestModel>();
        var res = await _staffAttendanceService.GetWeeklyGridAsync(req);
        return Execute(res);
    }

    [HttpPost("GetMonthlyPayroll")]
    public async Task<IActionResult> GetMonthlyPayrollAsync([FromBody] object request)
    {
        var req = GetData<StaffAttendanceMonthlyPayrollRequestModel>();
        var res = await _staffAttendanceService.GetMonthlyPayrollAsync(req);
        return Execute(res);
    }

    [HttpPost("Mark")]
    public async Task<IActionResult> MarkAsync([FromBody] object request)
    {
        var req = GetData<StaffAttendanceMarkBatchRequestModel>();
        var res = await _staffAttendanceService.MarkAttendanceBatchAsync(req);
        return Execute(res);
    }

    [HttpPost("GetStaffDetail")]
    public async Task<IActionResult> GetStaffDetailAsync([FromBody] object request)
    {
        var req = GetData<StaffAttendanceDetailRequestModel>();
        var res = await _staffAttendanceService.GetStaffDetailAsync(req);
        return Execute(res);
    }
}
