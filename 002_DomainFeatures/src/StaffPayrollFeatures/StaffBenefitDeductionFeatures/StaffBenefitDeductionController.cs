/*
 * Exposes staff benefit and deduction records over HTTP as seven POST endpoints: create, update,
 * delete, list a staff member's lines, list per-staff summaries, get one staff member's totals,
 * and settle a staff member. Every action follows the same steps. It reads a typed request model
 * with the base class's GetData, passes that model to the matching method on the injected service,
 * and returns the service result through Execute. The controller keeps no state of its own besides
 * the service, so the actions do not depend on each other or on any call order.
 */
using Microsoft.AspNetCore.Mvc;
using Shared;
using Shared.Base;

namespace Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures
{
    /// <summary>
    /// Staff Benefit / Deduction (လစာတိုး / လစာဖြတ်) Controller
    /// </summary>
    public class StaffBenefitDeductionController : BaseController
    {
        /// <summary>
        /// Receives the constructor-injected service and is the only dependency the actions use;
        /// all validation and data access happens behind it.
        /// </summary>
        private readonly IStaffBenefitDeductionService _service;

        /// <summary>
        /// The settings monitor is only passed on to BaseController, whose members GetData and
        /// Execute carry out each action's reading and response steps.
        /// </summary>
        public StaffBenefitDeductionController(
            Microsoft.Extensions.Options.IOptionsMonitor<CustomSettingModel> setting,
            IStaffBenefitDeductionService service) : base(setting)
        {
            _service = service;
        }

        /// <summary>
        /// လစာတိုး / လစာဖြတ် မှတ်တမ်းအသစ် ထည့်ပါ
        /// </summary>
        [HttpPost("Create")]
        public async Task<IActionResult> CreateAsync([FromBody] object request)
        {
            // Create and Update share StaffBenefitDeductionRequestModel; which record Update
            // changes is left to the service, which receives the model's Id.
            var requestModel = GetData<StaffBenefitDeductionRequestModel>();
            var result = await _service.CreateAsync(requestModel);
            return Execute(result);
        }

        /// <summary>
        /// လစာတိုး / လစာဖြတ် မှတ်တမ်း ပြင်ဆင်ပါ
        /// </summary>
        [HttpPost("Update")]
        public async Task<IActionResult> UpdateAsync([FromBody] object request)
        {
            var requestModel = GetData<StaffBenefitDeductionRequestModel>();
            var result = await _service.UpdateAsync(requestModel);
            return Execute(result);
        }

        /// <summary>
        /// လစာတိုး / လစာဖြတ် မှတ်တမ်း ဖျက်ပါ
        /// </summary>
        [HttpPost("Delete")]
        public async Task<IActionResult> DeleteAsync([FromBody] object request)
        {
            // Delete uses its own model holding a line Id and a Type, and the service receives
            // both.
            var requestModel = GetData<StaffBenefitDeductionDeleteRequestModel>();
            var result = await _service.DeleteAsync(requestModel);
            return Execute(result);
        }

        /// <summary>
        /// ဝန်ထမ်းတစ်ဦး၏ မှတ်တမ်း Line များ ရယူပါ (ရက်အတွက်/လအတွက် တစ်ခုချင်းစီ)
        /// </summary>
        [HttpPost("GetLines")]
        public async Task<IActionResult> GetLinesAsync([FromBody] object request)
        {
            var requestModel = GetData<StaffBenefitDeductionLineListRequestModel>();
            var result = await _service.GetLinesAsync(requestModel);
            return Execute(result);
        }

        /// <summary>
        /// ဝန်ထမ်းတိုင်း၏ လစာတိုး/လစာဖြတ် အကျဉ်းချုပ် ရယူပါ (Cascading List အတွက်)
        /// </summary>
        [HttpPost("GetStaffSummaries")]
        public async Task<IActionResult> GetStaffSummariesAsync([FromBody] object request)
        {
            var requestModel = GetData<StaffBenefitDeductionStaffSummaryListRequestModel>();
            var result = await _service.GetStaffSummariesAsync(requestModel);
            return Execute(result);
        }

        /// <summary>
        /// ဝန်ထမ်းတစ်ဦး၏ လစာတိုး/လစာဖြတ် စုစုပေါင်း တွက်ချက်မှု ရယူပါ
        /// </summary>
        [HttpPost("GetTotals")]
        public async Task<IActionResult> GetTotalsAsync([FromBody] object request)
        {
            var requestModel = GetData<StaffBenefitDeductionTotalsRequestModel>();
            var result = await _service.GetTotalsAsync(requestModel);
            return Execute(result);
        }

        /// <summary>
        /// စာရင်းရှင်းပြီး အဆိုပါ ဝန်ထမ်း၏ IsSettled=false မှတ်တမ်းများအားလုံးကို True ပြောင်းပါ
        /// </summary>
        [HttpPost("SettleStaff")]
        public async Task<IActionResult> SettleStaffAsync([FromBody] object request)
        {
            // The settle request carries only the staff member and the modifying user; which
            // records are settled is decided entirely by SettleStaffAsync.
            var requestModel = GetData<StaffBenefitDeductionSettleRequestModel>();
            var result = await _service.SettleStaffAsync(requestModel);
            return Execute(result);
        }
    }
}
