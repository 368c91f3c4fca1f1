/*
 * Exposes expense record operations as POST endpoints named by their route attributes: Create,
 * Update, GetById, getAllPaginated and Delete. Each action reads its input with the base
 * controller's GetData, typed as a request model, a list request or an int id. It passes that
 * input to the injected expense record service and hands the service result to Execute to build
 * the response. The actions keep no state of their own and do no checks, so any validation sits in
 * the service. Ids here are int, whereas the expense type endpoints use long.
 */
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.Mvc;
using Shared.Base;
using Shared;

namespace Domain.Features.ExpenseFeatures.ExpenseRecordFeatures
{
    public class ExpenseRecordController : BaseController
    {
        private readonly IExpenseRecordService _expenseRecordService;

        public ExpenseRecordController(IOptionsMonitor<CustomSettingModel> setting, IExpenseRecordService expenseRecordService) : base(setting)
        {
            _expenseRecordService = expenseRecordService;
        }

        [HttpPost("Create")]
        public async Task<IActionResult> CreateExpenseRecordAsync([FromBody] object request)
        {
            var model = GetData<ExpenseRecordRequestModel>();
            var result = await _expenseRecordService.CreateExpenseRecordAsync(model);
            return Execute(result);
        }

        [HttpPost("Update")]
        public async Task<IActionResult> UpdateExpenseRecordAsync([FromBody] object request)
        {
            var model = GetData<ExpenseRecordRequestModel>();
            var result = await _expenseRecordService.UpdateExpenseRecordAsync(model);
            return Execute(result);
        }

        [HttpPost("GetById")]
        public async Task<IActionResult> GetExpenseRecordByIdAsync([FromBody] object request)
        {
            var id = GetData<int>();
            var result = await _expenseRecordService.GetExpenseRecordByIdAsync(id);
            return Execute(result);
        }

        [HttpPost("getAllPaginated")]
        public async Task<IActionResult> GetAllExpenseRecordsPaginatedAsync([FromBody] object request)
        {
            var model = GetData<ExpenseRecordListRequestModel>();
            var result = await _expenseRecordService.GetPagination(model);

            return Execute(result);
        }

        [HttpPost("Delete")]
        public async Task<IActionResult> DeleteExpenseRecordAsync([FromBody] object request)
        {
            var id = GetData<int>();
            var result = await _expenseRecordService.DeleteExpenseRecordAsync(id);
            return Execute(result);
        }
    }
}
