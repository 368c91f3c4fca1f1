/*
 * Exposes staff create, update, get-by-id, full list, paginated list and delete as POST endpoints,
 * each handing the work to IStaffService. Every action takes its typed input from the inherited
 * GetData<T>(), which yields a StaffRequestModel, an int id or a StaffListRequestModel. It then
 * awaits one service call and passes that call's result to the inherited Execute to build the
 * response. Reads use POST just like writes, so every route is declared with a request body.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared.Base;
using Shared;
using Shared.Models;
using System.Collections.Generic;

namespace Domain.Features.StaffPayrollFeatures.StaffFeatures
{
    /// <summary>
    /// Controller for Staff endpoints
    /// </summary>
    public class StaffController : BaseController
    {
        /// <summary>
        /// Injected service that does all the staff work; the actions below only fetch input, call
        /// it and wrap the result.
        /// </summary>
        private readonly IStaffService _staffService;

        /// <summary>
        /// The settings go to BaseController, and the service is kept for the actions.
        /// </summary>
        public StaffController(
            IOptionsMonitor<CustomSettingModel> setting,
            IStaffService staffService) : base(setting)
        {
            _staffService = staffService;
        }

        /// <summary>
        /// Create a new staff
        /// </summary>
        [HttpPost("Create")]
        public async Task<IActionResult> CreateAsync([FromBody] object request)
        {
            var data = GetData<StaffRequestModel>();
            var result = await _staffService.CreateAsync(data);
            return Execute(result);
        }

        /// <summary>
        /// Update an existing staff
        /// </summary>
        [HttpPost("Update")]
        public async Task<IActionResult> UpdateAsync([FromBody] object request)
        {
            var data = GetData<StaffRequestModel>();
            var result = await _staffService.UpdateAsync(data);
            return Execute(result);
        }

        /// <summary>
        /// Get staff by id
        /// </summary>
        [HttpPost("GetById")]
        public async Task<IActionResult> GetByIdAsync(
            [FromBody] object request)
        {
            // The id arrives as a bare int, not wrapped in a model.
            var data = GetData<int>();
            var result = await _staffService.GetByIdAsync(data);
            return Execute(result);
        }

        /// <summary>
        /// Get all staff (list)
        /// </summary>
        [HttpPost("GetAll")]
        public async Task<IActionResult> GetAllAsync([FromBody] object request)
        {
            var result = await _staffService.GetAllAsync();
            // GetAll takes no input, so there is no GetData call, and the explicit type argument
            // fixes Execute to a list of StaffResponseModel.
            return Execute<List<StaffResponseModel>>(result);
        }

        /// <summary>
        /// Get paginated list of staff
        /// </summary>
        [HttpPost("getAllPaginated")]
        public async Task<IActionResult> GetAllPaginatedAsync([FromBody] object request)
        {
            var data = GetData<StaffListRequestModel>();
            // The lowercase route getAllPaginated maps to the service's GetPagination, which
            // receives the IncludeDeleted flag and the page settings together.
            var result = await _staffService.GetPagination(data);
            return Execute(result);
        }

        /// <summary>
        /// Delete staff by id
        /// </summary>
        [HttpPost("Delete")]
        public async Task<IActionResult> DeleteAsync([FromBody] object request)
        {
            var data = GetData<int>();
            var result = await _staffService.DeleteAsync(data);
            return Execute(result);
        }
    }
}
