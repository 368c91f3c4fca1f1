/*
 * Exposes agent setup operations as POST endpoints. Each endpoint reads its real input through the
 * base controller's GetData, passes it to the injected agent service and hands the service's
 * result to Execute to build the HTTP response. Create and Update take an AgentSetupRequestModel,
 * GetById and Delete take a bare integer id, getAllPaginated takes a list request with paging
 * settings, and GetAll reads no input. The controller keeps no state beyond the service reference.
 */
using Shared.Base;
using Domain.Features.MasterSetupFeatures.AgentSetupFeatures;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using System.Threading.Tasks;

namespace Domain.Features.MasterSetupFeatures.AgentSetupFeatures
{
    public class AgentSetupController : BaseController
    {
        private readonly IAgentSetupService _agentSetupService;

        public AgentSetupController(IOptionsMonitor<CustomSettingModel> setting, IAgentSetupService agentSetupService) : base(setting)
        {
            _agentSetupService = agentSetupService;
        }

        [HttpPost("Create")]
        public async Task<IActionResult> CreateAgentAsync([FromBody] object request)
        {
            // The bound request parameter is not read; GetData supplies the payload, typed by its
            // generic argument.
            var requestModel = GetData<AgentSetupRequestModel>();
            var response = await _agentSetupService.CreateAgentAsync(requestModel);
            return Execute(response);
        }

        [HttpPost("Update")]
        public async Task<IActionResult> UpdateAgentAsync([FromBody] object request)
        {
            var requestModel = GetData<AgentSetupRequestModel>();
            var response = await _agentSetupService.UpdateAgentAsync(requestModel);
            return Execute(response);
        }

        [HttpPost("GetById")]
        public async Task<IActionResult> GetAgentByIdAsync([FromBody] object request)
        {
            // The body must deserialize to a plain integer id, not an object that wraps one.
            var agentId = GetData<int>();
            var response = await _agentSetupService.GetAgentByIdAsync(agentId);
            return Execute(response);
        }

        [HttpPost("GetAll")]
        public async Task<IActionResult> GetAllAgentsAsync([FromBody] object request)
        {
            // No GetData call here, so whatever the body holds has no effect on the result.
            var result = await _agentSetupService.GetAllAgentsAsync();
            return Execute(result);
        }

        [HttpPost("getAllPaginated")]
        public async Task<IActionResult> GetAllAgentsPaginatedAsync([FromBody] object request)
        {
            var requestModel = GetData<AgentSetupListRequestModel>();
            var result = await _agentSetupService.GetPagination(requestModel);
            return Execute(result);
        }

        [HttpPost("Delete")]
        public async Task<IActionResult> DeleteAgentAsync([FromBody] object request)
        {
            var agentId = GetData<int>();
            var response = await _agentSetupService.DeleteAgentAsync(agentId);
            return Execute(response);
        }
    }
}
