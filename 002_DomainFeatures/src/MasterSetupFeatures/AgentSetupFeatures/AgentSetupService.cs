/*
 * Manages agent master records: listing, paging, lookup by id, creation, update and soft deletion.
 * Reads project AgentSetup rows, with their village name, into AgentSetupResponseModel; the paged
 * list does this through GetQuery plus search and sorting. Create and update first reject a name
 * that matches another live agent, ignoring case and surrounding spaces. Create then draws an AGT
 * code from the serial tracker, giving it a check for codes already in use. Deletion only sets
 * DelFg. Lookups, updates and the default lists skip deleted rows, while the code check still
 * counts them.
 */
using Database.AppDbContextModels;
using Domain.Features.SerialTrackerFeatures;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.AgentSetupFeatures;

public class AgentSetupService : IAgentSetupService
{
    private readonly AppDbContext _context;
    /// <summary>
    /// Supplies CurrentMyanmarDateTime for the created and modified stamps.
    /// </summary>
    private readonly IBaseService _baseService;
    private readonly ISerialTrackerService _serialTrackerService;

    public AgentSetupService(AppDbContext context, IBaseService baseService, ISerialTrackerService serialTrackerService)
    {
        _context = context;
        _baseService = baseService;
        _serialTrackerService = serialTrackerService;
    }

    public async Task<Result<List<AgentSetupResponseModel>>> GetAllAgentsAsync()
    {
        try
        {
            // The projection runs inside the query, so VillageName comes from the joined village
            // without an Include. Rows are ordered by name and soft-deleted agents are left out.
            var query = await _context.AgentSetups
                .Where(r => r.DelFg == false)
                .OrderBy(r => r.AgentName)
                .Select(x => new AgentSetupResponseModel
                {
                    Id = x.Id,
                    AgentCode = x.AgentCode,
                    AgentName = x.AgentName,
                    AgentType = x.AgentType,
                    Phone = x.Phone,
                    ContactPerson = x.ContactPerson,
                    VillageId = x.VillageId,
                    VillageName = x.Village != null ? x.Village.Name : null,
                    Town = x.Town,
                    PaymentTerm = x.PaymentTerm,
                    Status = x.Status,
                    Address = x.Address,
                    Remark = x.Remark,
                    DelFg = x.DelFg,
                    CreatedDate = x.CreatedDate,
                    CreatedBy = x.CreatedBy,
                    ModifiedDate = x.ModifiedDate,
                    ModifiedBy = x.ModifiedBy
                })
                .ToListAsync();

            return Result<List<AgentSetupResponseModel>>.Success(query, "Success");
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<PagingResponse<AgentSetupResponseModel>>> GetPagination(AgentSetupListRequestModel request)
    {
        try
        {
            // Deleted agents appear only when IncludeDeleted is set on the request.
            var query = GetQuery(request.IncludeDeleted);

            var columns = GetSearchableColumns();
            query = query.Search(request.PageSetting, columns);
            query = query.Sort(request.PageSetting);
            return query.ToPageResponse(request.PageSetting);
        }
        catch (Exception)
        {
            throw;
        }
    }
    public async Task<Result<AgentSetupResponseModel>> GetAgentByIdAsync(int id)
    {
        try
        {
            // Include loads the village so its name can be read from the entity; a missing village
            // gives a null name.
            var item = await _context.AgentSetups
                .Include(x => x.Village)
                .FirstOrDefaultAsync(r => r.Id == id && r.DelFg == false);
            // An unknown id and a soft-deleted agent both give the same not-found result.
            if (item is null)
            {
                return Result<AgentSetupResponseModel>.NotFoundError("{0} is not found.".Format("Agent"));
            }

            var mapped = new AgentSetupResponseModel
            {
                Id = item.Id,
                AgentCode = item.AgentCode,
                AgentName = item.AgentName,
                AgentType = item.AgentType,
                Phone = item.Phone,
                ContactPerson = item.ContactPerson,
                VillageId = item.VillageId,
                VillageName = item.Village?.Name,
                Town = item.Town,
                PaymentTerm = item.PaymentTerm,
                Status = item.Status,
                Address = item.Address,
                Remark = item.Remark,
                DelFg = item.DelFg,
                CreatedDate = item.CreatedDate,
                CreatedBy = item.CreatedBy,
                ModifiedDate = item.ModifiedDate,
                ModifiedBy = item.ModifiedBy
            };

            return Result<AgentSetupResponseModel>.Success(mapped, "Success");
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<AgentSetupResponseModel>> CreateAgentAsync(AgentSetupRequestModel request)
    {
        try
        {
            // With an Id of 0 or below, any live agent whose trimmed, case-insensitive name
            // matches counts as a duplicate.
            var isDuplicate = await IsDuplicate(request);
            if (isDuplicate)
            {
                return Result<AgentSetupResponseModel>.DuplicateRecordError("{0} is already existed.".Format("Agent Name"));
            }

            // The callback tells the tracker whether a candidate code exists. It checks every
            // agent, including soft-deleted ones, so a code held by a deleted agent also counts as
            // taken.
            var generatedAgentCode = await _serialTrackerService.GenerateUniqueSerialCodeAsync(
                "AGT",
                code => _context.AgentSetups.AnyAsync(x => x.AgentCode == code));
            // A null or empty code from the tracker stops creation with a bad-request result.
            if (string.IsNullOrEmpty(generatedAgentCode))
            {
                return Result<AgentSetupResponseModel>.BadRequestError("Invalid serial tracker code.");
            }

            var item = new AgentSetup
            {
                AgentCode = generatedAgentCode,
                AgentName = request.AgentName,
                AgentType = request.AgentType,
                Phone = request.Phone,
                ContactPerson = request.ContactPerson,
                VillageId = request.VillageId,
                Town = request.Town,
                PaymentTerm = request.PaymentTerm,
                Status = string.IsNullOrWhiteSpace(request.Status) ? "Active" : request.Status,
                Address = request.Address,
                Remark = request.Remark,
                DelFg = false,
                CreatedDate = _baseService.CurrentMyanmarDateTime,
                CreatedBy = request.CreatedBy
            };

            await _context.AgentSetups.AddAsync(item);
            await _context.SaveChangesAsync();

            return Result<AgentSetupResponseModel>.Success("{0} is created successfully.".Format("Agent"));
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<AgentSetupResponseModel>> UpdateAgentAsync(AgentSetupRequestModel request)
    {
        try
        {
            // When request.Id is positive, the agent's own row is excluded, so keeping the same
            // name passes.
            var isDuplicate = await IsDuplicate(request);
            if (isDuplicate)
            {
                return Result<AgentSetupResponseModel>.DuplicateRecordError("{0} is already existed.".Format("Agent Name"));
            }

            // A soft-deleted agent cannot be updated and gives not found.
            var item = await _context.AgentSetups.FirstOrDefaultAsync(r => r.Id == request.Id && r.DelFg == false);
            if (item is null)
            {
                return Result<AgentSetupResponseModel>.NotFoundError("{0} is not found.".Format("Agent"));
            }

            // AgentCode, CreatedDate and CreatedBy are not touched, so the code issued at creation
            // stays fixed.
            item.AgentName = request.AgentName;
            item.AgentType = request.AgentType;
            item.Phone = request.Phone;
            item.ContactPerson = request.ContactPerson;
            item.VillageId = request.VillageId;
            item.Town = request.Town;
            item.PaymentTerm = request.PaymentTerm;
            item.Status = string.IsNullOrWhiteSpace(request.Status) ? "Active" : request.Status;
            item.Address = request.Address;
            item.Remark = request.Remark;
            item.ModifiedDate = _baseService.CurrentMyanmarDateTime;
            item.ModifiedBy = request.ModifiedBy;

            // Update marks the whole entity as modified, so every column is written, not only the
            // changed ones.
            _context.AgentSetups.Update(item);
            await _context.SaveChangesAsync();

            return Result<AgentSetupResponseModel>.Success("{0} is updated successfully.".Format("Agent"));
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<AgentSetupResponseModel>> DeleteAgentAsync(int id)
    {
        try
        {
            var item = await _context.AgentSetups.FirstOrDefaultAsync(r => r.Id == id && r.DelFg == false);
            if (item is null)
            {
                return Result<AgentSetupResponseModel>.NotFoundError("{0} is not found.".Format("Agent"));
            }

            // Soft delete: the row stays in the table, and a second delete of the same id gives
            // not found.
            item.DelFg = true;
            item.ModifiedDate = _baseService.CurrentMyanmarDateTime;

            _context.AgentSetups.Update(item);
            await _context.SaveChangesAsync();

            return Result<AgentSetupResponseModel>.Success("{0} is deleted successfully.".Format("Agent"));
        }
        catch (Exception)
        {
            throw;
        }
    }

    private async Task<bool> IsDuplicate(AgentSetupRequestModel request)
    {
        // Both sides are trimmed and lowered, so ' North Depot ' and 'north depot' match. Only
        // live agents count, so a deleted agent's name can be reused.
        var duplicateQuery = _context.AgentSetups
            .Where(x => !x.DelFg && x.AgentName.Trim().ToLower() == request.AgentName.Trim().ToLower());

        if (request.Id > 0)
        {
            duplicateQuery = duplicateQuery.Where(x => x.Id != request.Id);
        }

        return await duplicateQuery.AnyAsync();
    }

    /// <summary>
    /// These names match AgentSetupResponseModel properties, which the paged search filters on.
    /// </summary>
    private List<string> GetSearchableColumns()
    {
        return new List<string>
        {
            "AgentCode",
            "AgentName",
            "Phone",
            "ContactPerson",
            "AgentType"
        };
    }

    /// <summary>
    /// Returned as an IQueryable, so the later search, sort and paging become part of the same
    /// database query.
    /// </summary>
    private IQueryable<AgentSetupResponseModel> GetQuery(bool includeDeleted = false)
    {
        var query = _context.AgentSetups
            .Include(x => x.Village)
            .AsQueryable();

        if (!includeDeleted)
        {
            query = query.Where(x => x.DelFg == false);
        }

        // A missing village yields a null VillageName rather than an error.
        return query.Select(x => new AgentSetupResponseModel
        {
            Id = x.Id,
            AgentCode = x.AgentCode,
            AgentName = x.AgentName,
            AgentType = x.AgentType,
            Phone = x.Phone,
            ContactPerson = x.ContactPerson,
            VillageId = x.VillageId,
            VillageName = x.Village != null ? x.Village.Name : null,
            Town = x.Town,
            PaymentTerm = x.PaymentTerm,
            Status = x.Status,
            Address = x.Address,
            Remark = x.Remark,
            DelFg = x.DelFg,
            CreatedDate = x.CreatedDate,
            CreatedBy = x.CreatedBy,
            ModifiedDate = x.ModifiedDate,
            ModifiedBy = x.ModifiedBy
        });
    }
}
