/*
 * Exposes purified-water product operations as POST endpoints that pass the work to
 * IPurifiedWaterProductService. Each action reads its input through the base controller's
 * GetData<T>(), calls one service method, and hands the returned result to Execute, which builds
 * the HTTP response. Reads such as GetAll and lookup are also POST, and they take nothing from the
 * payload.
 */
using Domain.Features.SerialTrackerFeatures;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;
using Shared.Extensions;

namespace Domain.Features.MasterSetupFeatures.PurifiedWaterProductFeatures
{
    public class PurifiedWaterProductController : BaseController
    {
        #region Private Field(s)
        /// <summary>
        /// Injected service that does the product work; this is the only state the controller
        /// keeps.
        /// </summary>
        private readonly IPurifiedWaterProductService _productService;
        #endregion

        #region Public Controller(s)
        /// <summary>
        /// The settings monitor goes to BaseController, and only the product service is stored
        /// here.
        /// </summary>
        public PurifiedWaterProductController(IOptionsMonitor<CustomSettingModel> setting, IPurifiedWaterProductService productService) : base(setting)
        {
            _productService = productService;
        }
        #endregion

        #region Public Method(s)
        [HttpPost("Create")]
        public async Task<IActionResult> CreateProductAsync([FromBody] object request)
        {
            // The payload is read as the full request model, so Id, CreatedBy and ModifiedBy come
            // from the client along with the code and the name.
            var requestModel = GetData<PurifiedWaterProductRequestModel>();
            var result = await _productService.CreateProductAsync(requestModel);
            return Execute(result);
        }

        [HttpPost("Update")]
        public async Task<IActionResult> UpdateProductAsync([FromBody] object request)
        {
            var requestModel = GetData<PurifiedWaterProductRequestModel>();
            var result = await _productService.UpdateProductAsync(requestModel);
            return Execute(result);
        }

        [HttpPost("GetById")]
        public async Task<IActionResult> GetProductByIdAsync([FromBody] object request)
        {
            // GetById and Delete both read the payload as a bare integer id.
            int id = GetData<int>();
            var result = await _productService.GetProductByIdAsync(id);
            return Execute(result);
        }

        [HttpPost("GetAll")]
        public async Task<IActionResult> GetAllProductsAsync([FromBody] object request)
        {
            var result = await _productService.GetAllProductsAsync();
            return Execute(result);
        }

        [HttpPost("getAllPaginated")]
        public async Task<IActionResult> GetAllProductsPaginatedAsync([FromBody] object request)
        {
            var requestModel = GetData<PurifiedWaterProductListRequestModel>();
            // The search keyword, the include-deleted flag and the page settings all arrive in the
            // list request model.
            var result = await _productService.GetPagination(requestModel);
            return Execute(result);
        }

        [HttpPost("Delete")]
        public async Task<IActionResult> DeleteProductAsync([FromBody] object request)
        {
            int id = GetData<int>();
            var result = await _productService.DeleteProductAsync(id);
            return Execute(result);
        }

        [HttpPost("lookup")]
        public async Task<IActionResult> GetProductLookupAsync([FromBody] object request)
        {
            // Returns whatever the service builds for the dropdown; no filter is read from the
            // payload.
            var result = await _productService.GetProductDropdownListAsync();
            return Execute(result);
        }
        #endregion
    }
}
