/*
 * Serves the staff dropdown data through a single POST lookup route that forwards to
 * IStaffLookupService and returns its result through the inherited Execute.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared.Base;
using Shared;

namespace Domain.Features.StaffPayrollFeatures.StaffFeatures
{
    /// <summary>
    /// Controller for filtered staff lookup endpoints
    /// </summary>
    public class StaffLookupController : BaseController
    {
        private readonly IStaffLookupService _staffLookupService;

        public StaffLookupController(
            IOptionsMonitor<CustomSettingModel> setting,
            IStaffLookupService staffLookupService) : base(setting)
        {
            _staffLookupService = staffLookupService;
        }

        /// <summary>
        /// Get filtered staff lookup list
        /// </summary>
        [HttpPost("lookup")]
        public async Task<IActionResult> GetStaffLookupAsync([FromBody] object request)
        {
            // The service takes no arguments, so every call yields the same list: non-deleted
            // staff ordered by StaffCode.
            var result = await _staffLookupService.GetStaffLookupAsync();
            return Execute(result);
        }
    }
}
