/*
 * Read-only lookups for NRC data: a combined lookup, state codes, the townships of one state code,
 * and types.
 */
using Shared;

namespace Domain.Features.MasterSetupFeatures.NrcFeatures;

public interface INrcService
{
    Task<Result<NrcLookupResponseModel>> GetLookupAsync();
    Task<Result<List<NrcStateCodeResponseModel>>> GetStateCodesAsync();
    /// <summary>
    /// Townships are requested for a single int state code.
    /// </summary>
    Task<Result<List<NrcTownshipResponseModel>>> GetTownshipsAsync(int stateCode);
    Task<Result<List<NrcTypeResponseModel>>> GetTypesAsync();
}
