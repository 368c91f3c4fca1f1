/*
 * Contract for expense records that uses int ids, unlike the long ids in the sibling expense
 * services. Create, update, delete and fetch each return the record's response model inside a
 * Result, and paging returns a PagingResponse.
 */
using Shared;
using Shared.Models;
using System.Threading.Tasks;

namespace Domain.Features.ExpenseFeatures.ExpenseRecordFeatures
{
    public interface IExpenseRecordService
    {
        Task<Result<ExpenseRecordResponseModel>> CreateExpenseRecordAsync(ExpenseRecordRequestModel request);
        Task<Result<ExpenseRecordResponseModel>> UpdateExpenseRecordAsync(ExpenseRecordRequestModel request);
        Task<Result<ExpenseRecordResponseModel>> DeleteExpenseRecordAsync(int id);
        Task<Result<ExpenseRecordResponseModel>> GetExpenseRecordByIdAsync(int id);
        Task<Result<PagingResponse<ExpenseRecordResponseModel>>> GetPagination(ExpenseRecordListRequestModel request);
    }
}
