/*
 * Reads and writes purified water product rows through the EF Core context and wraps each outcome
 * in a Result. Reads, updates and deletes skip rows whose DelFg is set, and deletion sets that
 * flag instead of removing the row. Creation asks the serial tracker service for a "WP"-prefixed
 * code and saves the row inside a database transaction. Every timestamp comes from the base
 * service's CurrentMyanmarDateTime.
 */
using System.Data;
using Database.AppDbContextModels;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.PurifiedWaterProductFeatures;

public partial class PurifiedWaterProductService : IPurifiedWaterProductService
{
    private readonly AppDbContext _context;
    private readonly IBaseService _baseService;
    /// <summary>
    /// Used only by CreateProductAsync to generate product codes.
    /// </summary>
    private readonly SerialTrackerFeatures.ISerialTrackerService _serialTrackerService;

    public PurifiedWaterProductService(
        AppDbContext context,
        IBaseService baseService,
        SerialTrackerFeatures.ISerialTrackerService serialTrackerService)
    {
        _context = context;
        _baseService = baseService;
        _serialTrackerService = serialTrackerService;
    }

    /// <summary>
    /// Inactive products are included because only DelFg is filtered. An empty table gives a
    /// successful empty list.
    /// </summary>
    public async Task<Result<List<PurifiedWaterProductResponseModel>>> GetAllProductsAsync()
    {
        try
        {
            var products = await _context.PurifiedWaterProducts
                .Where(r => !r.DelFg)
                .OrderBy(r => r.ProductCode)
                .ToListAsync();

            return Result<List<PurifiedWaterProductResponseModel>>.Success(
                products.Adapt<List<PurifiedWaterProductResponseModel>>(),
                "Success");
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<PagingResponse<PurifiedWaterProductResponseModel>>> GetPagination(PurifiedWaterProductListRequestModel request)
    {
        try
        {
            // When IncludeDeleted is true, soft-deleted rows stay in the query.
            var query = GetQuery(request.IncludeDeleted);

            var searchableColumns = GetSearchableColumns();
            // Keyword search runs before sorting and paging, so page counts reflect the filtered
            // set.
            query = query.Search(request.PageSetting, searchableColumns);

            query = query.Sort(request.PageSetting);

            // Paging is applied last, to the searched and sorted query.
            return query.ToPageResponse(request.PageSetting);
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<PurifiedWaterProductResponseModel>> GetProductByIdAsync(int id)
    {
        try
        {
            // A soft-deleted id gives the same not-found result as an id that does not exist.
            var data = await _context.PurifiedWaterProducts
                .FirstOrDefaultAsync(r => r.Id == id && !r.DelFg);

            if (data is null)
            {
                PurifiedWaterProductResponseModel? notFoundItem = null;
                return Result<PurifiedWaterProductResponseModel>.NotFoundError(
                    "{0} is not found.".Format("Purified Water Product"),
                    notFoundItem);
            }

            return Result<PurifiedWaterProductResponseModel>.Success(
                data.Adapt<PurifiedWaterProductResponseModel>(),
                "Success");
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Because of the using declaration, leaving early without a commit disposes the transaction
    /// uncommitted, so the bad-request return saves nothing.
    /// </summary>
    public async Task<Result<PurifiedWaterProductResponseModel>> CreateProductAsync(PurifiedWaterProductRequestModel request)
    {
        // Begin transaction
        using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {
            // Step 1: Generate unique serial tracker code for Purified Water Product
            var productCode = await _serialTrackerService.GenerateUniqueSerialCodeAsync(
                prefix: "WP",
                isCodeTakenAsync: async (code) =>
                {
                    // This check ignores DelFg, so the code of a soft-deleted product counts as
                    // taken and is not handed out again.
                    return await _context.PurifiedWaterProducts
                        .AnyAsync(x => x.ProductCode == code);
                });

            // Validate that serial code was generated successfully
            if (string.IsNullOrEmpty(productCode))
            {
                // A null or empty code stops creation before any row is added.
                return Result<PurifiedWaterProductResponseModel>.BadRequestError(
                    "Invalid serial tracker code.");
            }

            // The generated code is written to the request before mapping and to the entity after
            // it, so the entity holds that code whatever the mapping does with ProductCode.
            request.ProductCode = productCode;
            var newProduct = request.Adapt<PurifiedWaterProduct>();
            newProduct.ProductCode = productCode; // Assign the generated serial code
            // CreatedDate is set by the service, not taken from the request.
            newProduct.CreatedDate = _baseService.CurrentMyanmarDateTime;
            // New rows always start active and not deleted, whatever the request carried, so
            // they show in the product lookup.
            newProduct.ActiveFg = true;
            newProduct.DelFg = false;

            // Step 2: Save to database
            await _context.PurifiedWaterProducts.AddAsync(newProduct);
            // The row is written inside the transaction and becomes durable only after the commit
            // below.
            await _context.SaveChangesAsync();

            // Step 3: Commit transaction
            await transaction.CommitAsync();

            // A successful create returns only a message and no product data.
            return Result<PurifiedWaterProductResponseModel>.Success(
                "{0} is created successfully.".Format("Purified Water Product"));
        }
        catch (Exception)
        {
            // Step 4: Rollback transaction on any failure
            await transaction.RollbackAsync();
            // The transaction is rolled back first, then the original exception goes to the
            // caller.
            throw;
        }
    }

    /// <summary>
    /// Runs without a transaction. The duplicate check runs before the existence check, so a
    /// clashing code returns a duplicate error even when the Id does not exist.
    /// </summary>
    public async Task<Result<PurifiedWaterProductResponseModel>> UpdateProductAsync(PurifiedWaterProductRequestModel request)
    {
        try
        {
            // Check for duplicate product code
            var isDuplicate = await IsDuplicate(request);
            if (isDuplicate)
            {
                PurifiedWaterProductResponseModel? duplicateItem = null;
                return Result<PurifiedWaterProductResponseModel>.DuplicateRecordError(
                    "{0} is already existed.".Format("Product Code"),
                    duplicateItem);
            }

            var existingData = await _context.PurifiedWaterProducts
                .FirstOrDefaultAsync(r => r.Id == request.Id && !r.DelFg);

            if (existingData is null)
            {
                PurifiedWaterProductResponseModel? notFoundItem = null;
                return Result<PurifiedWaterProductResponseModel>.NotFoundError(
                    "{0} is not found.".Format("Purified Water Product"),
                    notFoundItem);
            }

            // Copies the request fields onto the tracked entity. ModifiedDate is set afterwards so
            // that no request value can override it.
            request.Adapt(existingData);
            existingData.ModifiedDate = _baseService.CurrentMyanmarDateTime;

            _context.PurifiedWaterProducts.Update(existingData);
            await _context.SaveChangesAsync();

            return Result<PurifiedWaterProductResponseModel>.Success(
                "{0} is updated successfully.".Format("Purified Water Product"));
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Soft delete: the row stays in the table and is hidden from every read here except a
    /// paginated query with IncludeDeleted.
    /// </summary>
    public async Task<Result<PurifiedWaterProductResponseModel>> DeleteProductAsync(int id)
    {
        try
        {
            var data = await _context.PurifiedWaterProducts
                .FirstOrDefaultAsync(r => r.Id == id && !r.DelFg);

            if (data is null)
            {
                PurifiedWaterProductResponseModel? notFoundItem = null;
                return Result<PurifiedWaterProductResponseModel>.NotFoundError(
                    "{0} is not found.".Format("Purified Water Product"),
                    notFoundItem);
            }

            data.ModifiedDate = _baseService.CurrentMyanmarDateTime;
            // Once flagged, the code is no longer checked by IsDuplicate, but the code generator
            // still treats it as taken.
            data.DelFg = true;

            _context.PurifiedWaterProducts.Update(data);
            await _context.SaveChangesAsync();

            return Result<PurifiedWaterProductResponseModel>.Success(
                "{0} is deleted successfully.".Format("Purified Water Product"));
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<List<ProductLookupResponseModel>>> GetProductDropdownListAsync()
    {
        try
        {
            // Only active, non-deleted products are listed. A missing category or unit gives an
            // empty name, and a null price becomes 0.
            var lookupData = await _context.PurifiedWaterProducts
                .Where(r => r.ActiveFg && !r.DelFg)
                .OrderBy(r => r.ProductCode)
                .Select(r => new ProductLookupResponseModel
                {
                    Id = r.Id,
                    ProductCode = r.ProductCode,
                    ProductName = r.ProductName,
                    CategoryName = r.Category != null ? r.Category.Name : string.Empty,
                    UnitName = r.Unit != null ? r.Unit.UnitName : string.Empty,
                    SuggestionPrice = r.SuggestionPrice ?? 0
                })
                .ToListAsync();

            return Result<List<ProductLookupResponseModel>>.Success(
                lookupData,
                "Success");
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// The comparison is case- and whitespace-insensitive, so a request code "wp001 " matches a
    /// stored "WP001". When Id is above zero, that product's own row is excluded, so saving it with
    /// its unchanged code is not reported as a duplicate.
    /// </summary>
    private async Task<bool> IsDuplicate(PurifiedWaterProductRequestModel requestModel)
    {
        var query = _context.PurifiedWaterProducts
            .Where(x => !x.DelFg && x.ProductCode.Trim().ToLower() == requestModel.ProductCode.Trim().ToLower());

        if (requestModel.Id > 0)
            query = query.Where(x => x.Id != requestModel.Id);

        return await query.AnyAsync();
    }

    /// <summary>
    /// The names come from nameof on the response model, so they follow any rename of those
    /// properties. The Search extension receives them together with the page settings.
    /// </summary>
    private List<string> GetSearchableColumns()
    {
        return new List<string>
        {
            nameof(PurifiedWaterProductResponseModel.ProductCode),
            nameof(PurifiedWaterProductResponseModel.ProductName),
            nameof(PurifiedWaterProductResponseModel.CategoryName),
            nameof(PurifiedWaterProductResponseModel.UnitName),
            nameof(PurifiedWaterProductResponseModel.Remark)
        };
    }
}
