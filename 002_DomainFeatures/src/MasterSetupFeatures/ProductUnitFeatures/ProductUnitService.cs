/*
 * Product units are handled here: they are listed, paged, looked up and soft-deleted, and created
 * and edited on an EF Core context. Create asks the serial tracker for a "PU"-prefixed code,
 * checks the optional category, and saves inside a database transaction. Update instead checks
 * that the requested code isn't taken before it overwrites the stored row. Deletion only sets
 * DelFg, and every read except paging with IncludeDeleted skips such rows. Failures surface as
 * Result error values, while exceptions propagate unchanged.
 */
using Database.AppDbContextModels;
using Domain.Features.SerialTrackerFeatures;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;
#pragma warning disable CS1998

namespace Domain.Features.MasterSetupFeatures.ProductUnitFeatures;

public class ProductUnitService : IProductUnitService
{
    private readonly AppDbContext _context;
    private readonly IBaseService _baseService;
    private readonly ISerialTrackerService _serialTrackerService;

    public ProductUnitService(AppDbContext context, IBaseService baseService, ISerialTrackerService serialTrackerService)
    {
        _context = context;
        _baseService = baseService;
        _serialTrackerService = serialTrackerService;
    }

    /// <summary>
    /// The rows are loaded first and then mapped by Mapster in memory, so an empty table gives a
    /// successful empty list.
    /// </summary>
    public async Task<Result<List<ProductUnitResponseModel>>> GetAllUnitsAsync()
    {
        try
        {
            var response = (await _context.ProductUnits
                                   .Where(r => !r.DelFg)
                                   .OrderBy(r => r.UnitCode)
                                   .ToListAsync()).Adapt<List<ProductUnitResponseModel>>();

            return Result<List<ProductUnitResponseModel>>.Success(response, "Success");
        }
        catch (System.Exception)
        {
            throw;
        }
    }
    /// <summary>
    /// Paging works on the projection from GetQuery, so search and sort can also use the joined
    /// CategoryName. Both are driven by PageSetting and applied before ToPageResponse cuts out the
    /// page.
    /// </summary>
    public async Task<Result<PagingResponse<ProductUnitResponseModel>>> GetPagination(ProductUnitListRequestModel request)
    {
        try
        {
            var query = GetQuery(request.IncludeDeleted);
            var searchableColumns = GetSearchableColumns();

            query = query.Search(request.PageSetting, searchableColumns).Sort(request.PageSetting);

            return query.ToPageResponse(request.PageSetting);
        }
        catch (System.Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// A soft-deleted unit is reported as not found, the same as a missing Id.
    /// </summary>
    public async Task<Result<ProductUnitResponseModel>> GetUnitByIdAsync(int id)
    {
        try
        {
            var response = await _context.ProductUnits
                                      .FirstOrDefaultAsync(r => r.Id == id && !r.DelFg);

            if (response is null)
                return Result<ProductUnitResponseModel>.NotFoundError("{0} is not found.".Format("Product Unit"));

            return Result<ProductUnitResponseModel>.Success(response.Adapt<ProductUnitResponseModel>(), "Success");
        }
        catch (System.Exception)
        {
            throw;
        }
    }

    public async Task<Result<ProductUnitResponseModel>> CreateUnitAsync(ProductUnitRequestModel request)
    {
        using IDbContextTransaction transaction = await _context.Database.BeginTransactionAsync();
        try
        {
            // The predicate doesn't filter on DelFg, so the codes of soft-deleted units still
            // count as taken when a new code is checked.
            string generatedCode = await _serialTrackerService.GenerateUniqueSerialCodeAsync("PU",
                code => _context.ProductUnits.AnyAsync(x => x.UnitCode == code));

            // Returning here skips the commit, and disposing the using-scoped transaction rolls it
            // back.
            if (string.IsNullOrEmpty(generatedCode))
            {
                return Result<ProductUnitResponseModel>.BadRequestError("Invalid serial tracker code.");
            }

            // Category Validation
            var validationError = await ValidateCategoryAsync(request);
            if (validationError != null)
                return Result<ProductUnitResponseModel>.ValidationError(validationError);

            // Set the generated code in the request
            request.UnitCode = generatedCode;

            // Mapster copies the request onto a new entity, and the generated code is then set on
            // both objects, so a UnitCode sent by the caller is ignored.
            var response = request.Adapt<ProductUnit>();
            response.UnitCode = generatedCode; // Ensure generated code is used
            response.CreatedDate = _baseService.CurrentMyanmarDateTime;
            // Forcing DelFg to false keeps the new unit visible to every active-only query.
            response.DelFg = false;

            await _context.ProductUnits.AddAsync(response);
            await _context.SaveChangesAsync();
            // Nothing is final until the commit, which runs only after SaveChanges succeeds.
            await transaction.CommitAsync();

            return Result<ProductUnitResponseModel>.Success("{0} is created successfully.".Format("Product Unit"));
        }
        catch (System.Exception)
        {
            // Any failure after the transaction opened is rolled back before the exception goes up
            // to the caller.
            await transaction.RollbackAsync();
            throw;
        }
    }

    public async Task<Result<ProductUnitResponseModel>> UpdateUnitAsync(ProductUnitRequestModel request)
    {
        try
        {
            // The code sent in the request is checked against other active units, because the
            // Adapt below writes it onto the row.
            if (await IsDuplicate(request))
                return Result<ProductUnitResponseModel>.DuplicateRecordError("{0} is already existed.".Format("Unit Code"));

            var validationError = await ValidateCategoryAsync(request);
            if (validationError != null)
                return Result<ProductUnitResponseModel>.ValidationError(validationError);

            var response = await _context.ProductUnits
                                      .FirstOrDefaultAsync(r => r.Id == request.Id && !r.DelFg);

            if (response is null)
                return Result<ProductUnitResponseModel>.NotFoundError("{0} is not found.".Format("Product Unit"));

            // Mapster overwrites the tracked entity's matching properties with the request values,
            // so the Id and code come from the request.
            request.Adapt(response);
            response.ModifiedDate = _baseService.CurrentMyanmarDateTime;
            _context.ProductUnits.Update(response);
            await _context.SaveChangesAsync();

            return Result<ProductUnitResponseModel>.Success("{0} is updated successfully.".Format("Product Unit"));
        }
        catch (System.Exception)
        {
            throw;
        }
    }

    public async Task<Result<ProductUnitResponseModel>> DeleteUnitAsync(int id)
    {
        try
        {
            // Only an active unit can be deleted, so deleting it a second time returns NotFound
            // rather than touching it again.
            var response = await _context.ProductUnits
                                      .FirstOrDefaultAsync(r => r.Id == id && !r.DelFg);

            if (response is null)
                return Result<ProductUnitResponseModel>.NotFoundError("{0} is not found.".Format("Product Unit"));

            response.ModifiedDate = _baseService.CurrentMyanmarDateTime;
            // The row stays in the table with DelFg set. Its code therefore keeps blocking new
            // generated codes but no longer blocks updates through IsDuplicate.
            response.DelFg = true;
            _context.ProductUnits.Update(response);
            await _context.SaveChangesAsync();

            return Result<ProductUnitResponseModel>.Success("{0} is deleted successfully.".Format("Product Unit"));
        }
        catch (System.Exception)
        {
            throw;
        }
    }

    public async Task<Result<List<UnitLookupResponseModel>>> GetUnitDropdownListAsync()
    {
        try
        {
            // The projection runs in the database and returns only the four fields a dropdown
            // needs, sorted by name rather than by code.
            var response = await _context.ProductUnits
                .Where(x => x.DelFg == false)
                .OrderBy(x => x.UnitName)
                .Select(x => new UnitLookupResponseModel
                {
                    Id = x.Id,
                    UnitCode = x.UnitCode,
                    UnitName = x.UnitName,
                    Symbol = x.Symbol,
                })
                .ToListAsync();

            return Result<List<UnitLookupResponseModel>>.Success(response, "Success");
        }
        catch (System.Exception)
        {
            throw;
        }
    }

    public async Task<Result<List<UnitLookupResponseModel>>> GetUnitDropdownListByTypeAsync(string type)
    {
        try
        {
            // This matches the dropdown list above, with an exact match on Type added.
            var response = await _context.ProductUnits
                .Where(x => x.DelFg == false && x.Type == type)
                .OrderBy(x => x.UnitName)
                .Select(x => new UnitLookupResponseModel
                {
                    Id = x.Id,
                    UnitCode = x.UnitCode,
                    UnitName = x.UnitName,
                    Symbol = x.Symbol,
                })
                .ToListAsync();

            return Result<List<UnitLookupResponseModel>>.Success(response, "Success");
        }
        catch (System.Exception)
        {
            throw;
        }
    }

    // --- PRIVATE HELPER METHODS ---

    private async Task<bool> IsDuplicate(ProductUnitRequestModel requestModel)
    {
        // Both sides are trimmed and lower-cased, so " pu001 " clashes with an active "PU001".
        var query = _context.ProductUnits
            .Where(x => !x.DelFg && x.UnitCode.Trim().ToLower() == requestModel.UnitCode.Trim().ToLower());

        // A positive Id marks an existing unit, and excluding it lets a unit keep its own code on
        // update without being counted as a duplicate.
        if (requestModel.Id > 0)
            query = query.Where(x => x.Id != requestModel.Id);

        return await query.AnyAsync();
    }

    private async Task<string?> ValidateCategoryAsync(ProductUnitRequestModel request)
    {
        // A null return means the request is valid, so a unit without a category skips the lookup.
        if (!request.CategoryId.HasValue) return null;

        var category = await _context.Categories
            .FirstOrDefaultAsync(x => x.Id == request.CategoryId.Value && !x.DelFg);

        // A category that doesn't exist or is soft-deleted yields the first message.
        if (category == null)
            return "ရွေးချယ်ထားသော ကုန်ပစ္စည်းအမျိုးအစား ရှာမတွေ့ပါ။";

        // The category's Type must equal the unit's Type exactly, or the second message is
        // returned.
        if (category.Type != request.Type)
            return "ကုန်ပစ္စည်းအမျိုးအစား သည် ယူနစ် အမျိုးအစား နှင့် ကိုက်ညီရပါမည်။";

        return null;
    }

    /// <summary>
    /// These names are the columns the paging search can match against, and CategoryName is taken
    /// from the response model because it exists only in the joined projection.
    /// </summary>
    private List<string> GetSearchableColumns() =>
        new() { nameof(ProductUnit.UnitCode), nameof(ProductUnit.UnitName), nameof(ProductUnitResponseModel.CategoryName), nameof(ProductUnit.Symbol), nameof(ProductUnit.Description), nameof(ProductUnit.Remark) };

    private IQueryable<ProductUnitResponseModel> GetQuery(bool includeDeleted = false)
    {
        // This is a left join, so a unit with no CategoryId, or one pointing at a missing row,
        // still appears with a null CategoryName. The includeDeleted flag filters units only, and
        // categories join whatever their DelFg.
        return from x in _context.ProductUnits.AsQueryable()
               where includeDeleted || !x.DelFg
               join c in _context.Categories on x.CategoryId equals c.Id into categories
               from c in categories.DefaultIfEmpty()
               select new ProductUnitResponseModel
               {
                   Id = x.Id,
                   Type = x.Type,
                   CategoryId = x.CategoryId,
                   CategoryName = c != null ? c.Name : null,
                   UnitCode = x.UnitCode,
                   UnitName = x.UnitName,
                   Symbol = x.Symbol,
                   Description = x.Description,
                   Remark = x.Remark,
                   DelFg = x.DelFg,
                   CreatedDate = x.CreatedDate,
                   CreatedBy = x.CreatedBy ?? 0,
                   ModifiedDate = x.ModifiedDate,
                   ModifiedBy = x.ModifiedBy
               };
    }
}
