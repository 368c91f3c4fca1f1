using System.Threading.Tasks;
using Shared;
using Shared.Models;

namespace Domain.Features.ExpenseFeatures.ExpenseTypeFeatures;

/// <summary>
/// Contract for expense types keyed by long id. It provides an unpaged list with an optional search
/// term, a paged list, and create, update and delete operations that each return the affected
/// type's response model.
/// </summary>
public interface IExpenseTypeService
{
    Task<Result<List<ExpenseTypeResponseModel>>> GetListAsync(string? searchTerm = null);
    Task<Result<PagingResponse<ExpenseTypeResponseModel>>> GetPagination(ExpenseTypeListRequestModel request);
    Task<Result<ExpenseTypeResponseModel>> GetByIdAsync(long id);
    Task<Result<ExpenseTypeResponseModel>> CreateAsync(ExpenseTypeRequestModel request);
    Task<Result<ExpenseTypeResponseModel>> UpdateAsync(ExpenseTypeRequestModel request);
    Task<Result<ExpenseTypeResponseModel>> DeleteAsync(long id);
}
