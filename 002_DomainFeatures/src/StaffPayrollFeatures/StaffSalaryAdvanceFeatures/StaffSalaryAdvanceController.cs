/*
 * Exposes staff salary advance operations as POST endpoints. Each action reads its typed payload
 * through the base controller's GetData, calls one IStaffSalaryAdvanceService method and passes
 * the returned result to the base class's Execute to build the HTTP response. The controller keeps
 * no state beyond the injected service, so each action stands alone and any call order is up to
 * the client. Create, update, repayment change, lookups, paging, delete and the monthly deduction
 * all follow this same read, call and return pattern.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;

namespace Domain.Features.StaffPayrollFeatures.StaffSalaryAdvanceFeatures;

public class StaffSalaryAdvanceController : BaseController
{
    private readonly IStaffSalaryAdvanceService _service;

    /// <summary>
    /// The settings monitor is handed straight to BaseController; only the service is kept here.
    /// </summary>
    public StaffSalaryAdvanceController(IOptionsMonitor<CustomSettingModel> setting, IStaffSalaryAdvanceService service) 
        : base(setting)
    {
        _service = service;
    }

    [HttpPost("Create")]
    public async Task<IActionResult> CreateAsync([FromBody] object request)
    {
        var model = GetData<StaffSalaryAdvanceRequestModel>();
        var response = await _service.CreateAsync(model);
        return Execute(response);
    }

    [HttpPost("Update")]
    public async Task<IActionResult> UpdateAsync([FromBody] object request)
    {
        var model = GetData<StaffSalaryAdvanceRequestModel>();
        var response = await _service.UpdateAsync(model);
        return Execute(response);
    }

    [HttpPost("UpdateRepayment")]
    public async Task<IActionResult> UpdateRepaymentAsync([FromBody] object request)
    {
        // This model carries only the record Id and the new monthly repayment amount, unlike the
        // full request used by Create and Update.
        var model = GetData<StaffSalaryAdvanceRepaymentUpdateRequestModel>();
        var response = await _service.UpdateRepaymentAsync(model);
        return Execute(response);
    }

    [HttpPost("GetById")]
    public async Task<IActionResult> GetByIdAsync([FromBody] object request)
    {
        // The payload is read as a plain int, the advance record id.
        var id = GetData<int>();
        var response = await _service.GetByIdAsync(id);
        return Execute(response);
    }

    [HttpPost("GetByStaffId")]
    public async Task<IActionResult> GetByStaffIdAsync([FromBody] object request)
    {
        var staffId = GetData<int>();
        var response = await _service.GetByStaffIdAsync(staffId);
        return Execute(response);
    }

    [HttpPost("GetAll")]
    public async Task<IActionResult> GetAllAsync([FromBody] object request)
    {
        // No payload is read here; the service is called with no filter arguments.
        var response = await _service.GetAllAsync();
        return Execute(response);
    }

    [HttpPost("getAllPaginated")]
    public async Task<IActionResult> GetAllPaginatedAsync([FromBody] object request)
    {
        var model = GetData<StaffSalaryAdvanceListRequestModel>();
        var response = await _service.GetPagination(model);
        return Execute(response);
    }

    [HttpPost("Delete")]
    public async Task<IActionResult> DeleteAsync([FromBody] object request)
    {
        var id = GetData<int>();
        var response = await _service.DeleteAsync(id);
        return Execute(response);
    }

    [HttpPost("ProcessMonthlyAdvanceDeduction")]
    public async Task<IActionResult> ProcessMonthlyAdvanceDeductionAsync([FromBody] object request)
    {
        var model = GetData<StaffAdvanceDeductionRequestModel>();
        // Only EmployeeId and PayrollMonthId are taken from the model and passed to the service as
        // separate arguments.
        var response = await _service.ProcessMonthlyAdvanceDeductionAsync(model.EmployeeId, model.PayrollMonthId);
        return Execute(response);
    }
}
