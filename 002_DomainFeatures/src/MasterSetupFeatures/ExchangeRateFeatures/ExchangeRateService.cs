/*
 * Manages currency exchange-rate records stored in the database context: it lists, pages, reads,
 * creates, updates and soft-deletes them, returning results wrapped in Result objects. Rates for a
 * currency pair are date ranges, where a missing end date means the rate stays open-ended. Create
 * and update both run the private overlap check before saving, so two live rates for the same pair
 * never cover the same day. Creating an open-ended rate also closes the pair's earlier open-ended
 * rate the day before the new one starts. Deletion only sets DelFg, and every read except an
 * explicit include-deleted page skips flagged rows.
 */
using Database.AppDbContextModels;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.ExchangeRateFeatures
{
    public class ExchangeRateService : IExchangeRateService
    {
        /// <summary>
        /// Scoped database context; tracked entities changed here are persisted by SaveChangesAsync
        /// at the end of each write method.
        /// </summary>
        private readonly AppDbContext _context;
        /// <summary>
        /// Supplies the current time stamped into CreatedDate and ModifiedDate.
        /// </summary>
        private readonly IBaseService _baseService;

        public ExchangeRateService(AppDbContext context, IBaseService baseService)
        {
            _context = context;
            _baseService = baseService;
        }

        /// <summary>
        /// Returns all live rates, newest start date first, mapped with Mapster; an empty table
        /// yields an empty successful list.
        /// </summary>
        public async Task<Result<List<ExchangeRateResponseModel>>> GetAllExchangeRatesAsync()
        {
            try
            {
                var entities = await _context.ExchangeRates
                    .Where(r => !r.DelFg)
                    .OrderByDescending(r => r.StartDate)
                    .ToListAsync();

                var result = entities.Adapt<List<ExchangeRateResponseModel>>();
                return Result<List<ExchangeRateResponseModel>>.Success(result, "Success");
            }
            catch (Exception)
            {
                // Rethrows unchanged, so database errors reach the caller instead of becoming a
                // failed Result.
                throw;
            }
        }

        /// <summary>
        /// Without a search value, sorting and paging stay on the database query. With a search
        /// value, every matching row is loaded and then filtered in memory, because the date
        /// formatting and culture-aware Contains cannot be translated to SQL.
        /// </summary>
        public async Task<Result<PagingResponse<ExchangeRateResponseModel>>> GetPagination(ExchangeRateListRequestModel request)
        {
            try
            {
                var query = GetQuery(request.IncludeDeleted);
                var searchValue = request.PageSetting.SearchValue?.Trim();

                if (string.IsNullOrWhiteSpace(searchValue))
                {
                    query = query.Sort(request.PageSetting);
                    return query.ToPageResponse(request.PageSetting);
                }

                // A row matches if any field's text contains the search value. Currency and remark
                // matching ignores case. Dates are compared in dd-MM-yyyy form, so searching
                // "05-03" finds a rate starting on the fifth of March. The end date is only
                // checked when one is set.
                var data = (await query.ToListAsync()).Where(x =>
                    x.CurrencyFrom.Contains(searchValue, StringComparison.OrdinalIgnoreCase) ||
                    x.CurrencyTo.Contains(searchValue, StringComparison.OrdinalIgnoreCase) ||
                    (x.Remark != null && x.Remark.Contains(searchValue, StringComparison.OrdinalIgnoreCase)) ||
                    x.Rate.ToString().Contains(searchValue) ||
                    x.StartDate.ToString("dd-MM-yyyy").Contains(searchValue) ||
                    (x.EndDate.HasValue && x.EndDate.Value.ToString("dd-MM-yyyy").Contains(searchValue))
                ).AsQueryable().Sort(request.PageSetting);

                return data.ToPageResponse(request.PageSetting);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Result<ExchangeRateResponseModel>> GetExchangeRateByIdAsync(int id)
        {
            try
            {
                // Soft-deleted rows count as missing and return NotFound rather than the record.
                var entity = await _context.ExchangeRates.FirstOrDefaultAsync(r => r.Id == id && !r.DelFg);

                if (entity == null)
                {
                    return Result<ExchangeRateResponseModel>.NotFoundError("{0} is not found.".Format("Exchange Rate"));
                }

                var response = entity.Adapt<ExchangeRateResponseModel>();
                return Result<ExchangeRateResponseModel>.Success(response, "Success");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Result<ExchangeRateResponseModel>> CreateExchangeRateAsync(ExchangeRateRequestModel request)
        {
            try
            {
                // An end date equal to the start date passes, giving a one-day rate.
                if (request.EndDate.HasValue && request.EndDate.Value < request.StartDate)
                {
                    return Result<ExchangeRateResponseModel>.ValidationError("ကုန်ဆုံးနေ့သည် စတင်သည့်နေ့ထက် စော၍မရပါ။");
                }

                // This runs before the earlier open-ended rate is closed below, which is why the
                // overlap check skips that rate for new open-ended requests.
                if (await IsDateRangeOverlapping(request))
                {
                    return Result<ExchangeRateResponseModel>.DuplicateRecordError("ထိုရက်စွဲအပိုင်းအခြားအတွက် ငွေလဲနှုန်းသတ်မှတ်ပြီးဖြစ်ပါသည်။");
                }

                // Example: the pair has an open rate from day 1, and a new open rate starts on day
                // 10. The first matching earlier open rate gets EndDate day 9, so the two ranges
                // meet without overlapping. A request with an end date leaves other rates
                // untouched.
                if (!request.EndDate.HasValue)
                {
                    var previous = await _context.ExchangeRates
                        .FirstOrDefaultAsync(x => !x.DelFg &&
                                                  x.CurrencyFrom.ToLower() == request.CurrencyFrom.Trim().ToLower() &&
                                                  x.CurrencyTo.ToLower() == request.CurrencyTo.Trim().ToLower() &&
                                                  x.EndDate == null &&
                                                  x.StartDate < request.StartDate);

                    if (previous != null)
                    {
                        previous.EndDate = request.StartDate.AddDays(-1);
                        previous.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                        _context.ExchangeRates.Update(previous);
                    }
                }

                var entity = request.Adapt<ExchangeRate>();
                entity.CreatedDate = _baseService.CurrentMyanmarDateTime;
                entity.DelFg = false;
                await _context.ExchangeRates.AddAsync(entity);

                // Closing the previous rate and inserting the new one are saved by this single
                // call.
                await _context.SaveChangesAsync();
                return Result<ExchangeRateResponseModel>.Success("{0} is created successfully.".Format("ExchangeRate"));
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Result<ExchangeRateResponseModel>> UpdateExchangeRateAsync(ExchangeRateRequestModel request)
        {
            try
            {
                if (request.EndDate.HasValue)
                {
                    if (request.EndDate.Value < request.StartDate)
                    {
                        return Result<ExchangeRateResponseModel>.ValidationError("ကုန်ဆုံးနေ့သည် စတင်သည့်နေ့ထက် စော၍မရပါ။");
                    }
                }

                // Because this check runs before the lookup by Id, an unknown Id whose range
                // overlaps gets a duplicate error, not NotFound.
                if(await IsDateRangeOverlapping(request))
                {
                    return Result<ExchangeRateResponseModel>.DuplicateRecordError("ထိုရက်စွဲအပိုင်းအခြားအတွက် ငွေလဲနှုန်းသတ်မှတ်ပြီးဖြစ်ပါသည်။");
                }

                var entity = await _context.ExchangeRates.FirstOrDefaultAsync(r => r.Id == request.Id && !r.DelFg);

                if (entity == null)
                {
                    return Result<ExchangeRateResponseModel>.NotFoundError("{0} is not found.".Format("ExchangeRate"));
                }

                // Copies the request's values onto the tracked entity in place, so the existing
                // row is updated rather than a new one inserted.
                request.Adapt(entity);

                entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                _context.ExchangeRates.Update(entity);
                await _context.SaveChangesAsync();
                return Result<ExchangeRateResponseModel>.Success("{0} is updated successfully.".Format("ExchangeRate"));

            }
            catch (Exception)
            {
                throw;
            }
        }


        public async Task<Result<ExchangeRateResponseModel>> DeleteExchangeRateAsync(int id)
        {
            try
            {
                var entity = await _context.ExchangeRates.FirstOrDefaultAsync(r => r.Id == id && !r.DelFg);

                if (entity == null)
                {
                    return Result<ExchangeRateResponseModel>.NotFoundError("{0} is not found.".Format("ExchangeRate"));
                }

                // Soft delete: the row stays in the table, but the DelFg filters in other methods
                // hide it from now on.
                entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                entity.DelFg = true;

                _context.ExchangeRates.Update(entity);
                await _context.SaveChangesAsync();
                return Result<ExchangeRateResponseModel>.Success("{0} is deleted successfully.".Format("ExchangeRate"));

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Treats a missing end date as DateOnly.MaxValue on both sides. Two ranges overlap when
        /// each one starts on or before the day the other ends. Example: a stored rate for days 10
        /// to 20 overlaps a request for days 15 to 25, but not one for days 21 to 30. Currency
        /// codes match case-insensitively, and only the request side is trimmed.
        /// </summary>
        private async Task<bool> IsDateRangeOverlapping(ExchangeRateRequestModel request)
        {
            var reqStart = request.StartDate;
            var reqEnd = request.EndDate ?? DateOnly.MaxValue;

            var query = _context.ExchangeRates
                .Where(x =>
                    !x.DelFg &&
                    x.CurrencyFrom.ToLower() == request.CurrencyFrom.Trim().ToLower() &&
                    x.CurrencyTo.ToLower() == request.CurrencyTo.Trim().ToLower());

            // On update, the record being edited is excluded so it cannot clash with its own old
            // range.
            if (request.Id > 0)
            {
                query = query.Where(x => x.Id != request.Id);
            }

            // Only for a new open-ended rate: earlier open-ended rates are ignored here because
            // CreateExchangeRateAsync ends them the day before the new start. An open-ended rate
            // starting on or after the new start still counts as overlapping.
            if (request.EndDate == null && request.Id <= 0)
            {
                query = query.Where(x => !(x.EndDate == null && x.StartDate < reqStart));
            }

            query = query.Where(x =>
                x.StartDate <= reqEnd &&
                (x.EndDate ?? DateOnly.MaxValue) >= reqStart);

            return await query.AnyAsync();
        }

        /// <summary>
        /// Projects rows straight to the response model inside the query, so paging and sorting can
        /// still run in SQL. When deleted rows are included, no filter or start-date ordering is
        /// added here.
        /// </summary>
        private IQueryable<ExchangeRateResponseModel> GetQuery(bool includeDeleted = false)
        {
            var query = _context.ExchangeRates.AsQueryable();

            if (!includeDeleted)
            {
                query = query
                    .Where(x => !x.DelFg)
                    .OrderByDescending(x => x.StartDate);
            }

            var responseQuery = query.Select(x => new ExchangeRateResponseModel
            {
                Id = x.Id,
                CurrencyFrom = x.CurrencyFrom,
                CurrencyTo = x.CurrencyTo,
                Rate = x.Rate,
                StartDate = x.StartDate,
                EndDate = x.EndDate,
                Remark = x.Remark,
                DelFg = x.DelFg,
                CreatedDate = x.CreatedDate
            });

            return responseQuery;

        }

    }
}
