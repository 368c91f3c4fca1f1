/*
 * Exposes goods-receipt operations for raw-material purchases as two POST endpoints backed by the
 * receipt service. GetSummary reads a bare purchase id and returns the receipt summary. Create
 * reads a receipt request and records a new receipt. Both pass the service result to Execute to
 * form the response.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;

namespace Domain.Features.InventoryFeatures.RmPurchaseReceiptFeatures;

public class RmPurchaseReceiptController : BaseController
{
    private readonly IRmPurchaseReceiptService _rmPurchaseReceiptService;
    public RmPurchaseReceiptController(
        IOptionsMonitor<CustomSettingModel> setting,
        IRmPurchaseReceiptService rmPurchaseReceiptService) : base(setting)
    {
        _rmPurchaseReceiptService = rmPurchaseReceiptService;
    }

    [HttpPost("GetSummary")]
    public async Task<IActionResult> GetSummaryAsync([FromBody] object request)
    {
        int reqModel = this.GetData<int>();
        var result = await _rmPurchaseReceiptService.GetSummaryAsync(reqModel);
        return Execute(result);
    }

    [HttpPost("Create")]
    public async Task<IActionResult> CreateReceiptAsync([FromBody] object request)
    {
        RmPurchaseReceiptRequestModel reqModel = this.GetData<RmPurchaseReceiptRequestModel>();
        var result = await _rmPurchaseReceiptService.CreateReceiptAsync(reqModel);
        return Execute(result);
    }
}
