/*
 * Routes expense type requests to the injected expense type service through POST endpoints:
 * Create, Update, GetById, GetAll, getAllPaginated and Delete. Every action reads its input with
 * GetData from the base controller, calls one service method and returns Execute over the result.
 * GetById and Delete take long ids. Create and Update share ExpenseTypeRequestModel, so whether Id
 * is set decides how the service judges duplicate names.
 */
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.Mvc;
using Shared.Base;
using Shared;

namespace Domain.Features.ExpenseFeatures.ExpenseTypeFeatures
{
    public class ExpenseTypeController : BaseController
    {
        private readonly IExpenseTypeService _service;

        public ExpenseTypeController(IOptionsMonitor<CustomSettingModel> setting, IExpenseTypeService service)
            : base(setting)
        {
            _service = service;
        }

        [HttpPost("Create")]
        public async Task<IActionResult> CreateAsync([FromBody] object request)
        {
            var model = GetData<ExpenseTypeRequestModel>();
            var result = await _service.CreateAsync(model);

            return Execute(result);
        }

        [HttpPost("Update")]
        public async Task<IActionResult> UpdateAsync([FromBody] object request)
        {
            var model = GetData<ExpenseTypeRequestModel>();
            var result = await _service.UpdateAsync(model);

            return Execute(result);
        }

        [HttpPost("GetById")]
        public async Task<IActionResult> GetByIdAsync([FromBody] object request)
        {
            var id = GetData<long>();
            var result = await _service.GetByIdAsync(id);

            return Execute(result);
        }

        [HttpPost("GetAll")]
        public async Task<IActionResult> GetAllAsync([FromBody] object request)
        {
            // A null or blank term makes the service return every active type, after seeding
            // defaults if the table is empty.
            var searchTerm = GetData<string>();   // optional search
            var result = await _service.GetListAsync(searchTerm);

            return Execute(result);
        }

        [HttpPost("getAllPaginated")]
        public async Task<IActionResult> GetAllPaginatedAsync([FromBody] object request)
        {
            var model = GetData<ExpenseTypeListRequestModel>();
            var result = await _service.GetPagination(model);

            return Execute(result);
        }

        [HttpPost("Delete")]
        public async Task<IActionResult> DeleteAsync([FromBody] object request)
        {
            var id = GetData<long>();
            var result = await _service.DeleteAsync(id);

            return Execute(result);
        }
    }
}
