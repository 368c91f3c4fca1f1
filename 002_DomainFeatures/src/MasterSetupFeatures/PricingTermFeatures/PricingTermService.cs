/*
 * Manages pricing terms, each tying a product and a unit to four prices and an effective date,
 * with create, read, update, soft delete and paged listing. Every read goes through GetQuery,
 * which joins the product and unit tables to add their codes and names, and hides soft-deleted
 * terms unless asked. Create and update first check that the product and unit exist and are not
 * deleted. They then reject a second live term with the same product, unit and effective date.
 * After saving, they re-read the row through GetQuery so the caller gets the joined names.
 */
using Database.AppDbContextModels;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.PricingTermFeatures
{
    public class PricingTermService : IPricingTermService
    {
        /// <summary>
        /// The same context tracks the written entity and serves the re-read after
        /// SaveChangesAsync.
        /// </summary>
        private readonly AppDbContext _context;
        private readonly IBaseService _baseService;

        public PricingTermService(AppDbContext context, IBaseService baseService)
        {
            _context = context;
            _baseService = baseService;
        }

        public async Task<Result<List<PricingTermResponseModel>>> GetAllPricingTermsAsync()
        {
            try
            {
                // Newest effective date comes first, and ties are ordered by product code;
                // soft-deleted terms are excluded because GetQuery is called with its default.
                var items = await GetQuery()
                    .OrderByDescending(r => r.EffectiveDate)
                    .ThenBy(r => r.ProductCode)
                    .ToListAsync();
                return Result<List<PricingTermResponseModel>>.Success(items, "Success");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Result<PagingResponse<PricingTermResponseModel>>> GetPagination(PricingTermListRequestModel request)
        {
            try
            {
                // Only this listing can show soft-deleted terms, through request.IncludeDeleted;
                // the search, the sort and then the paging are all taken from PageSetting, in that
                // order.
                var query = GetQuery(request.IncludeDeleted);
                var searchableColumns = GetSearchableColumns();
                query = query.Search(request.PageSetting, searchableColumns);
                query = query.Sort(request.PageSetting);
                return query.ToPageResponse(request.PageSetting);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Result<PricingTermResponseModel>> GetPricingTermByIdAsync(int id)
        {
            try
            {
                // A soft-deleted id gives NotFound here, since GetQuery filters deleted rows.
                var item = await GetQuery().FirstOrDefaultAsync(r => r.Id == id);
                if (item is null)
                {
                    return Result<PricingTermResponseModel>.NotFoundError("{0} is not found.".Format("PricingTerm"), null);
                }
                return Result<PricingTermResponseModel>.Success(item, "Success");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Result<PricingTermResponseModel>> CreatePricingTermAsync(PricingTermRequestModel request)
        {
            try
            {
                // The reference check runs before the duplicate check, so a request with an
                // unknown product reports that and not a duplicate.
                var refCheck = await ValidateRefsAsync(request);
                if (refCheck is not null)
                {
                    return refCheck;
                }
                if (await IsDuplicate(request))
                {
                    return Result<PricingTermResponseModel>.DuplicateRecordError(
                        "ဤထုတ်ကုန်၊ ယူနစ်နှင့် သတ်မှတ်နေ့စွဲ အတွက် ဈေးနှုန်းရှိပြီးဖြစ်ပါသည်။", null);
                }
                var entity = request.Adapt<PricingTerm>();
                entity.CreatedDate = _baseService.CurrentMyanmarDateTime;
                entity.CreatedBy = request.CreatedBy;
                entity.DelFg = false;
                await _context.PricingTerms.AddAsync(entity);
                await _context.SaveChangesAsync();
                // The inner joins in GetQuery find the new row because its product and unit were
                // just validated.
                return Result<PricingTermResponseModel>.Success(await GetQuery().FirstAsync(x => x.Id == entity.Id), "{0} is created successfully.".Format("PricingTerm"));
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Result<PricingTermResponseModel>> UpdatePricingTermAsync(PricingTermRequestModel request)
        {
            try
            {
                var refCheck = await ValidateRefsAsync(request);
                if (refCheck is not null)
                {
                    return refCheck;
                }
                // IsDuplicate skips the row's own Id when it is above zero, so saving a term with
                // unchanged product, unit and date is not flagged against itself.
                if (await IsDuplicate(request))
                {
                    return Result<PricingTermResponseModel>.DuplicateRecordError(
                        "ဤထုတ်ကုန်၊ ယူနစ်နှင့် သတ်မှတ်နေ့စွဲ အတွက် ဈေးနှုန်းရှိပြီးဖြစ်ပါသည်။", null);
                }
                // Only live rows can be updated; a missing or soft-deleted id returns NotFound
                // even after the checks above passed.
                var entity = await _context.PricingTerms.FirstOrDefaultAsync(r => r.Id == request.Id && !r.DelFg);
                if (entity is null)
                {
                    return Result<PricingTermResponseModel>.NotFoundError("{0} is not found.".Format("PricingTerm"), null);
                }
                // Copies the request onto the tracked entity; ModifiedDate is stamped afterwards,
                // so the mapping cannot overwrite it.
                request.Adapt(entity);
                entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                _context.PricingTerms.Update(entity);
                await _context.SaveChangesAsync();
                return Result<PricingTermResponseModel>.Success(await GetQuery().FirstAsync(x => x.Id == entity.Id), "{0} is updated successfully.".Format("PricingTerm"));
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Result<PricingTermResponseModel>> DeletePricingTermAsync(int id)
        {
            try
            {
                // Filtering on DelFg makes a second delete of the same id return NotFound.
                var entity = await _context.PricingTerms.FirstOrDefaultAsync(r => r.Id == id && !r.DelFg);
                if (entity is null)
                {
                    return Result<PricingTermResponseModel>.NotFoundError("{0} is not found.".Format("PricingTerm"), null);
                }
                entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                entity.DelFg = true;
                _context.PricingTerms.Update(entity);
                await _context.SaveChangesAsync();
                // The success result carries only a message, no data.
                return Result<PricingTermResponseModel>.Success("{0} is deleted successfully.".Format("PricingTerm"));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns null when both references are live; any non-null value is the error the caller
        /// returns as is. The product is checked first, so if both are missing only the product
        /// error is reported.
        /// </summary>
        private async Task<Result<PricingTermResponseModel>?> ValidateRefsAsync(PricingTermRequestModel request)
        {
            var productExists = await _context.PurifiedWaterProducts
                .AnyAsync(x => x.Id == request.ProductId && !x.DelFg);
            if (!productExists)
            {
                return Result<PricingTermResponseModel>.ValidationError("ရွေးချယ်ထားသော ထုတ်ကုန် မတွေ့ပါ။", null);
            }

            var unitExists = await _context.ProductUnits
                .AnyAsync(x => x.Id == request.UnitId && !x.DelFg);
            if (!unitExists)
            {
                return Result<PricingTermResponseModel>.ValidationError("ရွေးချယ်ထားသော ယူနစ် မတွေ့ပါ။", null);
            }
            return null;
        }

        /// <summary>
        /// Example: a live term with product 3, unit 2 and date D has Id 7. Creating product 3,
        /// unit 2, date D gives true. Updating Id 7 with those values excludes Id 7 and gives
        /// false. Soft-deleted matches never count, so a deleted term's key can be reused.
        /// </summary>
        private async Task<bool> IsDuplicate(PricingTermRequestModel request)
        {
            var query = _context.PricingTerms.Where(x =>
                !x.DelFg &&
                x.ProductId == request.ProductId &&
                x.UnitId == request.UnitId &&
                x.EffectiveDate == request.EffectiveDate);
            if (request.Id > 0)
            {
                query = query.Where(x => x.Id != request.Id);
            }
            return await query.AnyAsync();
        }

        private List<string> GetSearchableColumns()
        {
            // These names match properties set in GetQuery's projection, which is the query Search
            // runs on.
            return new List<string> { "ProductCode", "ProductName", "UnitName", "Remark" };
        }

        private IQueryable<PricingTermResponseModel> GetQuery(bool includeDeleted = false)
        {
            // Inner joins drop any term whose product or unit row is absent. They do not test the
            // product's or unit's DelFg, so terms still appear after their product or unit is
            // soft-deleted.
            var query = _context.PricingTerms
                .Join(
                    _context.PurifiedWaterProducts,
                    pt => pt.ProductId,
                    p => p.Id,
                    (pt, p) => new { pt, p })
                .Join(
                    _context.ProductUnits,
                    h => h.pt.UnitId,
                    u => u.Id,
                    (h, u) => new { h.pt, h.p, u });

            if (!includeDeleted)
            {
                // Only the term's own delete flag is filtered here.
                query = query.Where(x => !x.pt.DelFg);
            }

            return query.Select(x => new PricingTermResponseModel
            {
                Id = x.pt.Id,
                ProductId = x.pt.ProductId,
                ProductCode = x.p.ProductCode,
                ProductName = x.p.ProductName,
                UnitId = x.pt.UnitId,
                UnitName = x.u.UnitName,
                OriginalPrice = x.pt.OriginalPrice,
                RetailPrice = x.pt.RetailPrice,
                WholesalePrice = x.pt.WholesalePrice,
                DistributionPrice = x.pt.DistributionPrice,
                EffectiveDate = x.pt.EffectiveDate,
                Remark = x.pt.Remark,
                DelFg = x.pt.DelFg,
                CreatedDate = x.pt.CreatedDate,
                CreatedBy = x.pt.CreatedBy ?? 0,
                ModifiedDate = x.pt.ModifiedDate,
                ModifiedBy = x.pt.ModifiedBy
            });
        }
    }
}
