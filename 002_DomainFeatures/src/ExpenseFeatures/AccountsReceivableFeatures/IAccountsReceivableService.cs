/*
 * Contract for listing, paging, reading, creating, updating and deleting accounts receivable
 * records by long id. Writes and deletes return the affected record's response model inside a
 * Result.
 */
using System.Threading.Tasks;
using Shared;
using Shared.Models;

namespace Domain.Features.ExpenseFeatures.AccountsReceivableFeatures;

public interface IAccountsReceivableService
{
    /// <summary>
    /// The search term is optional and defaults to null.
    /// </summary>
    Task<Result<List<AccountsReceivableResponseModel>>> GetListAsync(string? searchTerm = null);
    Task<Result<PagingResponse<AccountsReceivableResponseModel>>> GetPagination(AccountsReceivableListRequestModel request);
    Task<Result<AccountsReceivableResponseModel>> GetByIdAsync(long id);
    Task<Result<AccountsReceivableResponseModel>> CreateAsync(AccountsReceivableRequestModel request);
    /// <summary>
    /// UpdateAsync takes no separate id, so the record's identity must travel inside the request
    /// model.
    /// </summary>
    Task<Result<AccountsReceivableResponseModel>> UpdateAsync(AccountsReceivableRequestModel request);
    Task<Result<AccountsReceivableResponseModel>> DeleteAsync(long id);
}
