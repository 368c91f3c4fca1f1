/*
 * Reads NRC reference data. State codes are the distinct non-null NrcCode values in the Nrcs
 * table, townships are that table's rows for one code, and the NRC types come from a fixed
 * in-memory list rather than the database. Every public method wraps its data in a successful
 * Result and never builds an error result, so database exceptions simply propagate to the caller.
 */
using Database.AppDbContextModels;
using Shared;
using Microsoft.EntityFrameworkCore;

namespace Domain.Features.MasterSetupFeatures.NrcFeatures;

public class NrcService : INrcService
{
    private readonly AppDbContext _context;

    public NrcService(AppDbContext context)
    {
        _context = context;
    }

    public async Task<Result<NrcLookupResponseModel>> GetLookupAsync()
    {
        // Only the state codes need a database query. The type list is built in memory.
        var states = await GetStateCodeListAsync();
        var types = GetTypeList();

        return Result<NrcLookupResponseModel>.Success(new NrcLookupResponseModel
        {
            StateCodes = states,
            Types = types
        }, "Success");
    }

    public async Task<Result<List<NrcStateCodeResponseModel>>> GetStateCodesAsync()
    {
        var data = await GetStateCodeListAsync();

        return Result<List<NrcStateCodeResponseModel>>.Success(data, "Success");
    }

    public async Task<Result<List<NrcTownshipResponseModel>>> GetTownshipsAsync(int stateCode)
    {
        // Rows are ordered by NameEn, which is exposed as TownshipCode. A state code with no rows
        // yields an empty list that is still reported as Success.
        var data = await _context.Nrcs
            .Where(x => x.NrcCode == stateCode)
            .OrderBy(x => x.NameEn)
            .Select(x => new NrcTownshipResponseModel
            {
                Id = x.Id,
                StateCode = x.NrcCode ?? 0,
                TownshipCode = x.NameEn,
                TownshipNameMyanmar = x.NameMm
            })
            .ToListAsync();

        return Result<List<NrcTownshipResponseModel>>.Success(data, "Success");
    }

    public Task<Result<List<NrcTypeResponseModel>>> GetTypesAsync()
    {
        // No database work is done here, so the list is wrapped in an already-completed task.
        return Task.FromResult(Result<List<NrcTypeResponseModel>>.Success(GetTypeList(), "Success"));
    }

    private async Task<List<NrcStateCodeResponseModel>> GetStateCodeListAsync()
    {
        // Nulls are filtered out before .Value is read, then duplicates are removed and the codes
        // sorted ascending. For example, codes 3, 1, 3 and null give [1, 3].
        return await _context.Nrcs
            .Where(x => x.NrcCode.HasValue)
            .Select(x => x.NrcCode!.Value)
            .Distinct()
            .OrderBy(x => x)
            .Select(x => new NrcStateCodeResponseModel
            {
                Code = x
            })
            .ToListAsync();
    }

    /// <summary>
    /// Builds a new list on each call, so changes a caller makes to one result do not leak into the
    /// next.
    /// </summary>
    private static List<NrcTypeResponseModel> GetTypeList()
    {
        return new List<NrcTypeResponseModel>
        {
            new NrcTypeResponseModel { Code = "(N)", NameMyanmar = "(နိုင်)" },
            new NrcTypeResponseModel { Code = "(P)", NameMyanmar = "(ပြု)" },
            new NrcTypeResponseModel { Code = "(E)", NameMyanmar = "(ဧ)" }
        };
    }
}
