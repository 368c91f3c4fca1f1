/*
 * Exposes raw-material operations as POST endpoints that pass the work to IRawMaterialService.
 * Each action reads its input with the base controller's GetData<T>(), calls one service method,
 * and hands the Result to Execute for the HTTP response. Validation, code generation and soft
 * deletion happen in the service, and the controller keeps only the injected service.
 */
using Domain.Features.SerialTrackerFeatures;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;
using Shared.Extensions;

namespace Domain.Features.MasterSetupFeatures.RawMaterialFeatures
{
    public class RawMaterialController : BaseController
    {
        #region Private Field(s)
        private readonly IRawMaterialService _rawMaterialService;
        #endregion

        #region Public Controller(s)
        public RawMaterialController(IOptionsMonitor<CustomSettingModel> setting, IRawMaterialService rawMaterialService) : base(setting)
        {
            _rawMaterialService = rawMaterialService;
        }
        #endregion

        #region Public Method(s)
        [HttpPost("Create")]
        public async Task<IActionResult> CreateRawMaterialAsync([FromBody] object request)
        {
            // Any RmCode in the payload is not stored, because Create replaces it with a generated
            // serial code.
            var requestModel = GetData<RawMaterialRequestModel>();
            var result = await _rawMaterialService.CreateRawMaterialAsync(requestModel);
            return Execute(result);
        }

        [HttpPost("Update")]
        public async Task<IActionResult> UpdateRawMaterialAsync([FromBody] object request)
        {
            // Update keeps the stored RmCode whatever the payload carries, and it checks for a
            // duplicate name before checking that the record exists.
            var requestModel = GetData<RawMaterialRequestModel>();
            var result = await _rawMaterialService.UpdateRawMaterialAsync(requestModel);
            return Execute(result);
        }

        [HttpPost("GetById")]
        public async Task<IActionResult> GetRawMaterialByIdAsync([FromBody] object request)
        {
            int id = GetData<int>();
            var result = await _rawMaterialService.GetRawMaterialByIdAsync(id);
            return Execute(result);
        }

        [HttpPost("GetAll")]
        public async Task<IActionResult> GetAllRawMaterialsAsync([FromBody] object request)
        {
            // Returns every row that GetQuery(false) yields, ordered by RmCode and without paging.
            var result = await _rawMaterialService.GetAllRawMaterialsAsync();
            return Execute(result);
        }

        [HttpPost("getAllPaginated")]
        public async Task<IActionResult> GetAllRawMaterialsPaginatedAsync([FromBody] object request)
        {
            var requestModel = GetData<RawMaterialListRequestModel>();
            var result = await _rawMaterialService.GetPagination(requestModel);
            return Execute(result);
        }

        [HttpPost("Delete")]
        public async Task<IActionResult> DeleteRawMaterialAsync([FromBody] object request)
        {
            int id = GetData<int>();
            // The service does a soft delete: it sets DelFg and leaves the row in the table, so a
            // second call with the same id returns not found.
            var result = await _rawMaterialService.DeleteRawMaterialAsync(id);
            return Execute(result);
        }
        #endregion
    }
}
