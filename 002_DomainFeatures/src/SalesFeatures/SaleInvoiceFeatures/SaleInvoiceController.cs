/*
 * Exposes sale invoice create, update, get-by-id, paginated list and delete as POST endpoints,
 * each a thin pass-through to the injected ISaleInvoiceService. Every action follows the same
 * three steps. It reads a typed payload through the base controller's GetData helper, awaits the
 * matching service call, and hands the result to the base Execute helper to build the response.
 * The settings monitor is only forwarded to the base constructor, and the controller keeps no
 * state beyond the service reference.
 */
using System.Threading.Tasks;
using Domain;
using Domain.Features.SalesFeatures.SaleInvoiceFeatures;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Models;
namespace Domain.Features.SalesFeatures.SaleInvoiceFeatures
{
    public class SaleInvoiceController : Shared.Base.BaseController
    {
        private readonly ISaleInvoiceService _saleInvoiceService;
        public SaleInvoiceController(IOptionsMonitor<CustomSettingModel> setting, ISaleInvoiceService saleInvoiceService)
            : base(setting)
        {
            _saleInvoiceService = saleInvoiceService;
        }
        [HttpPost("Create")]
        public async Task<IActionResult> CreateSaleInvoiceAsync([FromBody] object request)
        {
            var model = GetData<SaleInvoiceRequestModel>();
            var result = await _saleInvoiceService.CreateSaleInvoiceAsync(model!);
            return Execute(result);
        }
        [HttpPost("Update")]
        public async Task<IActionResult> UpdateSaleInvoiceAsync([FromBody] object request)
        {
            var model = GetData<SaleInvoiceRequestModel>();
            var result = await _saleInvoiceService.UpdateSaleInvoiceAsync(model!);
            return Execute(result);
        }
        [HttpPost("GetById")]
        public async Task<IActionResult> GetSaleInvoiceByIdAsync([FromBody] object request)
        {
            // GetById and Delete read the payload as a plain int id rather than as a request
            // model.
            var id = GetData<int>();
            var result = await _saleInvoiceService.GetSaleInvoiceByIdAsync(id);
            return Execute(result);
        }
        [HttpPost("getAllPaginated")]
        public async Task<IActionResult> GetAllSaleInvoicesPaginatedAsync([FromBody] object request)
        {
            var model = GetData<SaleInvoiceListRequestModel>();
            // Listing passes the search keyword, the deleted-row flag and the page settings
            // together in one SaleInvoiceListRequestModel to GetPagination.
            var result = await _saleInvoiceService.GetPagination(model!);
            return Execute(result);
        }
        [HttpPost("Delete")]
        public async Task<IActionResult> DeleteSaleInvoiceAsync([FromBody] object request)
        {
            var id = GetData<int>();
            var result = await _saleInvoiceService.DeleteSaleInvoiceAsync(id);
            return Execute(result);
        }
    }
}
