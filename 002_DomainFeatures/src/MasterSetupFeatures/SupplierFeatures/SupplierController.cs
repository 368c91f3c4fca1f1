/*
 * Exposes supplier create, update, lookup, list, paged list and delete as POST endpoints, each
 * passing straight through to ISupplierService. Every action follows the same three steps: it
 * reads its typed payload through the inherited GetData<T>(), awaits one service call, and hands
 * that result to the inherited Execute, whose return value becomes the response. The [FromBody]
 * request parameter is bound but never read; the typed model comes only from GetData.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.SupplierFeatures
{
    public class SupplierController : BaseController
    {
        /// <summary>
        /// The only state the controller holds; settings go to the base constructor.
        /// </summary>
        private readonly ISupplierService _supplierService;

        public SupplierController(
            IOptionsMonitor<CustomSettingModel> setting,
            ISupplierService supplierService)
            : base(setting)
        {
            _supplierService = supplierService;
        }

        /// <summary>
        /// Create Supplier API
        /// </summary>
        [HttpPost("Create")]
        public async Task<IActionResult> CreateSupplierAsync([FromBody] object request)
        {
            var form = GetData<SupplierRequestModel>();
            var result = await _supplierService.CreateSupplierAsync(form);

            return Execute(result);
        }

        /// <summary>
        /// Update Supplier API
        /// </summary>
        [HttpPost("Update")]
        public async Task<IActionResult> UpdateSupplierAsync([FromBody] object request)
        {
            var form = GetData<SupplierRequestModel>();
            var result = await _supplierService.UpdateSupplierAsync(form);

            return Execute(result);
        }

        /// <summary>
        /// Get Supplier by ID API
        /// </summary>
        [HttpPost("GetById")]
        public async Task<IActionResult> GetSupplierByIdAsync([FromBody] object request)
        {
            // GetById and Delete read the payload as a bare integer id rather than as a model
            // object.
            var id = GetData<int>();
            var result = await _supplierService.GetSupplierByIdAsync(id);

            return Execute(result);
        }

        [HttpPost("GetAll")]
        public async Task<IActionResult> GetAllSuppliersAsync([FromBody] object request)
        {
            // The lookup model only filters by active flag and an optional supplier id, with no
            // paging.
            var requestModel = GetData<SupplierGetAllRequestModel>();
            var result = await _supplierService.GetAllSuppliersAsync(requestModel);

            return Execute(result);
        }

        [HttpPost("getAllPaginated")]
        public async Task<IActionResult> GetAllSuppliersPaginatedAsync([FromBody] object request)
        {
            // The paged model adds search text, a deleted-row flag and page settings, unlike the
            // lighter GetAll model.
            SupplierListRequestModel reqModel = GetData<SupplierListRequestModel>();

            var query = await _supplierService.GetPagination(reqModel);

            return Execute(query);
        }

        /// <summary>
        /// Delete Supplier API
        /// </summary>
        [HttpPost("Delete")]
        public async Task<IActionResult> DeleteSupplierAsync([FromBody] object request)
        {
            var id = GetData<int>();
            var result = await _supplierService.DeleteSupplierAsync(id);

            return Execute(result);
        }


    }
}
