/*
 * Exposes category operations as POST endpoints. Each endpoint pulls its typed input from the base
 * controller's GetData, calls the injected category service and returns the service result through
 * Execute. Create and Update take a CategoryRequestModel, GetById and Delete take a bare integer
 * id, and getAllPaginated takes a list request with paging settings. GetDropdownListByType takes a
 * bare type string and returns a trimmed-down list for selection controls. GetAll reads no input.
 * The controller keeps no state beyond the service reference.
 */
using Shared.Base;
using Domain.Features.MasterSetupFeatures.CategoryFeatures;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Models;
using System.Threading.Tasks;

namespace Domain.Features.MasterSetupFeatures.CategoryFeatures
{
    public class CategoryController : BaseController
    {
        private readonly ICategoryService _categoryService;
        public CategoryController(IOptionsMonitor<CustomSettingModel> setting, ICategoryService categoryService) : base(setting)
        {
            _categoryService = categoryService;
        }

        [HttpPost("Create")]
        public async Task<IActionResult> CreateCategoryAsync([FromBody] object request)
        {
            // The [FromBody] object parameter is not used; the payload comes from GetData typed as
            // the request model.
            var requestModel = GetData<CategoryRequestModel>();
            var response = await _categoryService.CreateCategoryAsync(requestModel);
            return Execute(response);
        }

        [HttpPost("Update")]
        public async Task<IActionResult> UpdateCategoryAsync([FromBody] object request)
        {
            var requestModel = GetData<CategoryRequestModel>();
            var response = await _categoryService.UpdateCategoryAsync(requestModel);
            return Execute(response);
        }

        [HttpPost("GetById")]
        public async Task<IActionResult> GetCategoryByIdAsync([FromBody] object request)
        {
            // The body is read as a plain integer id; the service treats a soft-deleted id as not
            // found.
            var categoryId = GetData<int>();
            var response = await _categoryService.GetCategoryByIdAsync(categoryId);
            return Execute(response);
        }

        [HttpPost("GetAll")]
        public async Task<IActionResult> GetAllCategorysAsync([FromBody] object request)
        {
            // No GetData call, so the body has no effect; the list excludes deleted rows and is
            // ordered by code.
            var result = await _categoryService.GetAllCategoriesAsync();
            return Execute(result);
        }

        [HttpPost("GetDropdownListByType")]
        public async Task<IActionResult> GetUnitsByTypeAsync([FromBody] object request)
        {
            // The body is a bare type string, and it must match the stored Type text exactly, for
            // example the enum name PRODUCT.
            var typeRequest = GetData<string>();
            // Only Id, CateCode, Name and Type are filled in each returned item.
            var result = await _categoryService.GetCategoryDropdownListByTypeAsync(typeRequest);
            return Execute(result);
        }

        [HttpPost("getAllPaginated")]
        public async Task<IActionResult> GetAllCategorysPaginatedAsync([FromBody] object request)
        {
            var requestModel = GetData<CategoryListRequestModel>();
            var result = await _categoryService.GetPagination(requestModel);
            return Execute(result);
        }

        [HttpPost("Delete")]
        public async Task<IActionResult> DeleteCategoryAsync([FromBody] object request)
        {
            // The id is passed to a soft delete, so the row stays in the table with its deletion
            // flag set.
            var currentId = GetData<int>();
            var response = await _categoryService.DeleteCategoryAsync(currentId);
            return Execute(response);
        }
    }
}
