/*
 * Exposes exchange-rate create, update, get-by-id, list, paged-list and delete endpoints as POST
 * actions. Each action reads its typed input through the base controller's GetData, passes it to
 * IExchangeRateService, and hands the service's Result to Execute to build the HTTP response. The
 * actions share no state beyond the injected service.
 */
using Domain.Features.MasterSetupFeatures.ExchangeRateFeatures;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.ExchangeRateFeatures;

public class ExchangeRateController : BaseController
{
    /// <summary>
    /// Supplied by dependency injection. It is the only collaborator these actions call apart from
    /// the base-class helpers.
    /// </summary>
    private readonly IExchangeRateService _exchangeRateService;

    public ExchangeRateController(IOptionsMonitor<CustomSettingModel> setting, IExchangeRateService exchangeRateService) : base(setting)
    {
        _exchangeRateService = exchangeRateService;
    }

    [HttpPost("Create")]
    public async Task<IActionResult> CreateExchangeRateAsync([FromBody] object request)
    {
        var requestModel = GetData<ExchangeRateRequestModel>();

        var response = await _exchangeRateService.CreateExchangeRateAsync(requestModel);

        return Execute(response);
    }

    [HttpPost("Update")]
    public async Task<IActionResult> UpdateExchangeRateAsync([FromBody] object request)
    {
        var requestModel = GetData<ExchangeRateRequestModel>();

        var response = await _exchangeRateService.UpdateExchangeRateAsync(requestModel);

        return Execute(response);
    }

    [HttpPost("GetById")]
    public async Task<IActionResult> GetExchangeRateByIdAsync([FromBody] object request)
    {
        // The payload is read as a bare int id, not as a model. The same pattern applies in
        // Delete.
        var id = GetData<int>();

        var response = await _exchangeRateService.GetExchangeRateByIdAsync(id);

        return Execute(response);
    }

    [HttpPost("GetAll")]
    public async Task<IActionResult> GetAllExchangeRatesAsync([FromBody] object request)
    {
        // No input is read here. The service returns the whole list.
        var response = await _exchangeRateService.GetAllExchangeRatesAsync();

        return Execute(response);
    }

    [HttpPost("getAllPaginated")]
    public async Task<IActionResult> GetAllExchangeRatesPaginatedAsync([FromBody] object request)
    {
        // The paging settings and the IncludeDeleted flag travel together to GetPagination.
        var requestModel = GetData<ExchangeRateListRequestModel>();

        var response = await _exchangeRateService.GetPagination(requestModel);

        return Execute(response);
    }

    [HttpPost("Delete")]
    public async Task<IActionResult> DeleteExchangeRateAsync([FromBody] object request)
    {
        var id = GetData<int>();

        var response = await _exchangeRateService.DeleteExchangeRateAsync(id);

        return Execute(response);
    }
}
