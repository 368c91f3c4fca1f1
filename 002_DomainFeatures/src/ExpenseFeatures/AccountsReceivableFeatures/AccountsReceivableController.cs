/*
 * Exposes accounts-receivable operations as POST endpoints. Each endpoint forwards to
 * IAccountsReceivableService and passes the service result to the base class's Execute<T> to build
 * the HTTP response. Every action declares a [FromBody] object parameter but never reads it.
 * Instead, input comes from the base class's GetData<T>(), typed per action as a request model, a
 * long id, a nullable keyword or a list request model.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;
using Shared.Models;

namespace Domain.Features.ExpenseFeatures.AccountsReceivableFeatures;

public class AccountsReceivableController : BaseController
{
    private readonly IAccountsReceivableService _service;

    public AccountsReceivableController(
        IOptionsMonitor<CustomSettingModel> setting,
        IAccountsReceivableService service) : base(setting)
    {
        _service = service;
    }

    [HttpPost("Create")]
    public async Task<IActionResult> CreateAsync([FromBody] object request)
    {
        var requestModel = GetData<AccountsReceivableRequestModel>();
        var result = await _service.CreateAsync(requestModel);
        return Execute<AccountsReceivableResponseModel>(result);
    }

    [HttpPost("Update")]
    public async Task<IActionResult> UpdateAsync([FromBody] object request)
    {
        var requestModel = GetData<AccountsReceivableRequestModel>();
        var result = await _service.UpdateAsync(requestModel);
        return Execute<AccountsReceivableResponseModel>(result);
    }

    [HttpPost("GetById")]
    public async Task<IActionResult> GetByIdAsync([FromBody] object request)
    {
        // The id is read as a long and passed straight to the service, with no range check in this
        // controller.
        var id = GetData<long>();
        var result = await _service.GetByIdAsync(id);
        return Execute<AccountsReceivableResponseModel>(result);
    }

    [HttpPost("GetAll")]
    public async Task<IActionResult> GetAllAsync([FromBody] object request)
    {
        // The keyword is declared nullable, so the service's list method has to accept a null
        // keyword.
        var searchKeyword = GetData<string?>();
        var result = await _service.GetListAsync(searchKeyword);
        return Execute<List<AccountsReceivableResponseModel>>(result);
    }

    [HttpPost("getAllPaginated")]
    public async Task<IActionResult> GetAllPaginatedAsync([FromBody] object request)
    {
        var requestModel = GetData<AccountsReceivableListRequestModel>();
        var result = await _service.GetPagination(requestModel);
        return Execute<PagingResponse<AccountsReceivableResponseModel>>(result);
    }

    [HttpPost("Delete")]
    public async Task<IActionResult> DeleteAsync([FromBody] object request)
    {
        var id = GetData<long>();
        var result = await _service.DeleteAsync(id);
        return Execute<AccountsReceivableResponseModel>(result);
    }
}
