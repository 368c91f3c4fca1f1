/*
 * Contract for categories keyed by int id. Besides CRUD and paging, it provides a dropdown list
 * filtered by a type string.
 */
using Shared;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.CategoryFeatures;

public interface ICategoryService
{
    Task<Result<CategoryResponseModel>> CreateCategoryAsync(CategoryRequestModel request);

    Task<Result<CategoryResponseModel>> DeleteCategoryAsync(int id);

    Task<Result<List<CategoryResponseModel>>> GetAllCategoriesAsync();

    /// <summary>
    /// The type is passed as a free string, not an enum, so callers must supply the exact value the
    /// implementation expects.
    /// </summary>
    Task<Result<List<CategoryResponseModel>>> GetCategoryDropdownListByTypeAsync(string type);

    Task<Result<CategoryResponseModel>> GetCategoryByIdAsync(int id);

    Task<Result<PagingResponse<CategoryResponseModel>>> GetPagination(CategoryListRequestModel request);

    Task<Result<CategoryResponseModel>> UpdateCategoryAsync(CategoryRequestModel request);
}
