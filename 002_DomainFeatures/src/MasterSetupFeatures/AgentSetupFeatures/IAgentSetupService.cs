/*
 * Contract for agents keyed by int id. It offers an unpaged list, a paged list, read, create,
 * update and delete, and each call returns the agent's response model inside a Result.
 */
using Shared;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.AgentSetupFeatures;

public interface IAgentSetupService
{
    Task<Result<List<AgentSetupResponseModel>>> GetAllAgentsAsync();
    Task<Result<PagingResponse<AgentSetupResponseModel>>> GetPagination(AgentSetupListRequestModel request);
    Task<Result<AgentSetupResponseModel>> GetAgentByIdAsync(int id);
    Task<Result<AgentSetupResponseModel>> CreateAgentAsync(AgentSetupRequestModel request);
    Task<Result<AgentSetupResponseModel>> UpdateAgentAsync(AgentSetupRequestModel request);
    Task<Result<AgentSetupResponseModel>> DeleteAgentAsync(int id);
}
