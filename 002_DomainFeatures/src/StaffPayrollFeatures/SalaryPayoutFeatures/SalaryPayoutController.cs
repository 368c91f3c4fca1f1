/*
 * Exposes the salary payout operations as POST actions: a paginated list, one staff member's
 * detail, calculation for one staff member or a whole month, and payout. Each action reads its
 * typed request model through the base class's GetData, passes it to the injected
 * ISalaryPayoutService, and turns the service result into the HTTP response through the base
 * class's Execute. The controller keeps no state of its own beyond the service reference, so its
 * actions need no particular call order.
 */
using Microsoft.AspNetCore.Mvc;
using Domain.Features.StaffPayrollFeatures.SalaryPayoutFeatures;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;
using Shared.Models;

namespace Domain.Features.StaffPayrollFeatures.SalaryPayoutFeatures;

public class SalaryPayoutController : BaseController
{
    private readonly ISalaryPayoutService _salaryPayoutService;

    /// <summary>
    /// The settings monitor goes straight to the base controller, and only the payout service is
    /// kept here.
    /// </summary>
    public SalaryPayoutController(
        IOptionsMonitor<CustomSettingModel> setting,
        ISalaryPayoutService salaryPayoutService) : base(setting)
    {
        _salaryPayoutService = salaryPayoutService;
    }

    [HttpPost("GetAllPaginated")]
    public async Task<IActionResult> GetAllPaginatedAsync([FromBody] object request)
    {
        var data = GetData<SalaryPayoutListRequestModel>();

        var result = await _salaryPayoutService.GetListPaginatedAsync(data);
        return Execute(result);
    }

    [HttpPost("GetDetail")]
    public async Task<IActionResult> GetDetailAsync([FromBody] object request)
    {
        var data = GetData<SalaryPayoutStaffRequestModel>();

        var result = await _salaryPayoutService.GetDetailAsync(data);
        return Execute(result);
    }

    [HttpPost("Calculate")]
    public async Task<IActionResult> CalculateAsync([FromBody] object request)
    {
        var data = GetData<SalaryPayoutStaffRequestModel>();

        var result = await _salaryPayoutService.CalculateAsync(data);
        return Execute(result);
    }

    [HttpPost("CalculateAll")]
    public async Task<IActionResult> CalculateAllAsync([FromBody] object request)
    {
        // CalculateAll reads a month-level request model, while Calculate and PayOut read a
        // staff-level one.
        var data = GetData<SalaryPayoutMonthRequestModel>();

        var result = await _salaryPayoutService.CalculateAllAsync(data);
        return Execute(result);
    }

    [HttpPost("PayOut")]
    public async Task<IActionResult> PayOutAsync([FromBody] object request)
    {
        var data = GetData<SalaryPayoutStaffRequestModel>();

        var result = await _salaryPayoutService.PayOutAsync(data);
        return Execute(result);
    }
}
