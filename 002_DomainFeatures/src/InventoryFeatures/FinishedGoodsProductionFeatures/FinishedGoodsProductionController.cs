/*
 * Exposes finished-goods production operations over HTTP: listing, paging, fetching one record,
 * reading its raw-material consumptions, listing raw-material issues available for use, and
 * creating or updating a production. Each action takes its typed input from GetData<T>() on the
 * base controller, passes it to the injected IFinishedGoodsProductionService, and returns the
 * service's Result through Execute.
 */
using Domain.Features.InventoryFeatures.RawMaterialIssueFeatures;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;
using Shared.Models;

namespace Domain.Features.InventoryFeatures.FinishedGoodsProductionFeatures
{
    public class FinishedGoodsProductionController : BaseController
    {
        private readonly IFinishedGoodsProductionService _service;

        /// <summary>
        /// The settings monitor is handed to BaseController, and the service is kept for every
        /// action to call.
        /// </summary>
        public FinishedGoodsProductionController(IOptionsMonitor<CustomSettingModel> setting, IFinishedGoodsProductionService service) : base(setting)
        {
            _service = service;
        }

        /// <summary>
        /// Every route here is POST, reads included, and this one reads its payload as a plain
        /// string keyword rather than a model.
        /// </summary>
        [HttpPost("GetAll")]
        public async Task<IActionResult> GetAllAsync([FromBody] object request)
        {
            var searchKeyword = GetData<string>();
            var result = await _service.GetListAsync(searchKeyword);
            return Execute(result);
        }

        [HttpPost("getAllPaginated")]
        public async Task<IActionResult> GetAllPaginatedAsync([FromBody] object request)
        {
            var paginationRequest = GetData<FinishedGoodsProductionListRequestModel>();
            var result = await _service.GetPagination(paginationRequest);
            return Execute(result);
        }

        [HttpPost("GetById")]
        public async Task<IActionResult> GetByIdAsync([FromBody] object request)
        {
            var id = GetData<int>();
            var result = await _service.GetByIdAsync(id);
            return Execute(result);
        }

        [HttpPost("GetConsumptions")]
        public async Task<IActionResult> GetConsumptionsAsync([FromBody] object request)
        {
            var id = GetData<int>();
            var result = await _service.GetConsumptionsAsync(id);
            return Execute(result);
        }

        [HttpPost("GetAvailableRawMaterialIssues")]
        public async Task<IActionResult> GetAvailableRawMaterialIssuesAsync([FromBody] object request)
        {
            var id = GetData<int>();
            // Non-positive ids are turned into null, so the service never receives them: 0 or -1
            // pass null, while 7 passes 7.
            var result = await _service.GetAvailableRawMaterialIssuesAsync(id <= 0 ? null : id);
            return Execute(result);
        }

        [HttpPost("Create")]
        public async Task<IActionResult> CreateAsync([FromBody] object request)
        {
            var requestModel = GetData<FinishedGoodsProductionRequestModel>();
            // Create and Update both take FinishedGoodsProductionRequestModel, including its
            // RmConsumptions lines.
            var result = await _service.CreateProductionAsync(requestModel);
            return Execute(result);
        }

        [HttpPost("Update")]
        public async Task<IActionResult> UpdateAsync([FromBody] object request)
        {
            var requestModel = GetData<FinishedGoodsProductionRequestModel>();
            var result = await _service.UpdateProductionAsync(requestModel);
            return Execute(result);
        }
    }
}
