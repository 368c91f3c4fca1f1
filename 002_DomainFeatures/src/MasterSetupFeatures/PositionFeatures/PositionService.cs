/*
 * Implements position CRUD over the Positions table with soft delete: DelFlg marks a row deleted,
 * and GetAll, get-by-id, update, delete and the duplicate check ignore such rows, while the paged
 * list can include them. Create and update first run IsDuplicate, which compares trimmed,
 * lower-cased names among live rows and skips the row being edited. Timestamps come from
 * IBaseService.CurrentMyanmarDateTime. Entities map to response models through Mapster's Adapt,
 * except in the paged list, which projects inside the query and hands searching, sorting and
 * paging to shared IQueryable extensions. Each catch block rethrows, so exceptions reach the
 * caller unchanged.
 */
using Database.AppDbContextModels;
using Domain.Features.MasterSetupFeatures.PositionFeatures;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.PositionFeatures;

public class PositionService : IPositionService
{
    private readonly AppDbContext _context;
    private readonly IBaseService _baseService;

    public PositionService(AppDbContext context, IBaseService baseService)
    {
        _context = context;
        _baseService = baseService;
    }

    public async Task<Result<List<PositionResponseModel>>> GetAllAsync()
    {
        try
        {
            // Loads every live row ordered by name, then maps the list in memory with Adapt.
            var data = await _context.Positions
                .Where(r => !r.DelFlg)
                .OrderBy(r => r.PositionName)
                .ToListAsync();

            return Result<List<PositionResponseModel>>.Success(
                data.Adapt<List<PositionResponseModel>>(),
                "Success");
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<PagingResponse<PositionResponseModel>>> GetPagination(PositionListRequestModel request)
    {
        try
        {
            // The steps run in a fixed order: filter deleted rows, search the listed columns,
            // sort, then page. Each step wraps the previous query, so the composed query is the
            // one that gets paged.
            var query = GetQuery(request.IncludeDeleted);
            var searchableColumns = GetSearchableColumns();

            // Search and Sort work on the projected query, so column names refer to
            // PositionResponseModel properties.
            query = query.Search(request.PageSetting, searchableColumns);
            query = query.Sort(request.PageSetting);

            return query.ToPageResponse(request.PageSetting);
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<PositionResponseModel>> GetByIdAsync(int id)
    {
        try
        {
            // A deleted row is treated exactly like a missing one.
            var data = await _context.Positions.FirstOrDefaultAsync(r => r.Id == id && !r.DelFlg);

            if (data is null)
            {
                return Result<PositionResponseModel>.NotFoundError("{0} is not found.".Format("Position"), null);
            }

            return Result<PositionResponseModel>.Success(data.Adapt<PositionResponseModel>(), "Success");
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<PositionResponseModel>> CreateAsync(PositionRequestModel request)
    {
        try
        {
            // Create normally carries Id 0, so the name is compared against every live row. If a
            // client sends an Id greater than 0, that row is excluded from the comparison.
            if (await IsDuplicate(request))
            {
                return Result<PositionResponseModel>.DuplicateRecordError(
                    "{0} is already existed.".Format("Position Name"),
                    null);
            }

            // Adapt copies every request field onto a new entity. CreatedDate and DelFlg are then
            // overwritten, so client values for them are discarded.
            var position = request.Adapt<Position>();
            position.CreatedDate = _baseService.CurrentMyanmarDateTime;
            position.DelFlg = false;

            await _context.Positions.AddAsync(position);
            await _context.SaveChangesAsync();

            // Success carries only a message; the created entity is not returned.
            return Result<PositionResponseModel>.Success(
                "{0} is created successfully.".Format("Position"));
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<PositionResponseModel>> UpdateAsync(PositionRequestModel request)
    {
        try
        {
            // The duplicate check runs before the existence check. An update for a missing Id
            // whose name clashes with a live row therefore returns a duplicate error, not not
            // found.
            if (await IsDuplicate(request))
            {
                return Result<PositionResponseModel>.DuplicateRecordError(
                    "{0} is already existed.".Format("Position Name"),
                    null);
            }

            var data = await _context.Positions.FirstOrDefaultAsync(r => r.Id == request.Id && !r.DelFlg);

            if (data is null)
            {
                return Result<PositionResponseModel>.NotFoundError("{0} is not found.".Format("Position"), null);
            }

            // Mapping copies every request field onto the tracked entity; CreatedDate and DelFlg
            // are restored afterwards.
            var createdDate = data.CreatedDate;
            var delFlg = data.DelFlg;
            request.Adapt(data);
            data.CreatedDate = createdDate;
            data.DelFlg = delFlg;
            // Set after mapping, so any UpdatedDate sent by the client is replaced.
            data.UpdatedDate = _baseService.CurrentMyanmarDateTime;

            // Marks the tracked entity as modified, so SaveChangesAsync writes its columns.
            _context.Positions.Update(data);
            await _context.SaveChangesAsync();

            return Result<PositionResponseModel>.Success(
                "{0} is updated successfully.".Format("Position"));
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<PositionResponseModel>> DeleteAsync(int id)
    {
        try
        {
            // Already-deleted rows are excluded here, so deleting twice yields not found the
            // second time.
            var data = await _context.Positions.FirstOrDefaultAsync(r => r.Id == id && !r.DelFlg);

            if (data is null)
            {
                return Result<PositionResponseModel>.NotFoundError("{0} is not found.".Format("Position"), null);
            }

            // The row stays in the table, and UpdatedDate records when it was flagged.
            data.UpdatedDate = _baseService.CurrentMyanmarDateTime;
            data.DelFlg = true;

            _context.Positions.Update(data);
            await _context.SaveChangesAsync();

            return Result<PositionResponseModel>.Success(
                "{0} is deleted successfully.".Format("Position"));
        }
        catch (Exception)
        {
            throw;
        }
    }

    private async Task<bool> IsDuplicate(PositionRequestModel requestModel)
    {
        // Both sides are trimmed and lower-cased, so " Manager " in a request matches a stored
        // "manager". Deleted rows never count as duplicates.
        var query = _context.Positions
            .Where(x => !x.DelFlg
                     && x.PositionName.Trim().ToLower() == requestModel.PositionName.Trim().ToLower());

        // An Id greater than 0 means an edit. Excluding that row lets position 5 be saved with its
        // own unchanged name without conflicting with itself.
        if (requestModel.Id > 0)
        {
            query = query.Where(x => x.Id != requestModel.Id);
        }

        return await query.AnyAsync();
    }

    /// <summary>
    /// These names must match PositionResponseModel properties, because the search runs on
    /// GetQuery's projected query.
    /// </summary>
    private List<string> GetSearchableColumns()
    {
        return new List<string>
        {
            nameof(PositionResponseModel.PositionName),
            nameof(PositionResponseModel.Remark)
        };
    }

    /// <summary>
    /// Projects inside the query, so only the listed columns are selected. Unlike GetAll, this can
    /// include deleted rows when asked.
    /// </summary>
    private IQueryable<PositionResponseModel> GetQuery(bool includeDeleted = false)
    {
        var query = _context.Positions.AsQueryable();

        if (!includeDeleted)
        {
            query = query.Where(x => !x.DelFlg);
        }

        return query.Select(x => new PositionResponseModel
        {
            Id = x.Id,
            PositionName = x.PositionName,
            Remark = x.Remark,
            DelFlg = x.DelFlg,
            CreatedDate = x.CreatedDate,
            UpdatedDate = x.UpdatedDate
        });
    }
}
