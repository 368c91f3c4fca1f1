/*
 * Creates, reads, updates, soft-deletes and pages raw materials in AppDbContext.RawMaterials.
 * Listing starts from GetQuery with a deleted-rows flag and then applies the shared Search, Sort
 * and ToPageResponse extensions. Reads, updates and deletes by id only find rows whose DelFg is
 * false. Create and update both reject a name that another live row already uses. Create runs
 * inside a transaction and gets its code from ISerialTrackerService, while update and delete save
 * without a transaction.
 */
using Database.AppDbContextModels;
using Domain.Features.SerialTrackerFeatures;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;
using System.Linq.Expressions;

namespace Domain.Features.MasterSetupFeatures.RawMaterialFeatures
{
    public partial class RawMaterialService : IRawMaterialService
    {
        #region Private Field(s)
        private readonly AppDbContext _context;
        /// <summary>
        /// Supplies CurrentMyanmarDateTime, the value written to CreatedDate and ModifiedDate.
        /// </summary>
        private readonly IBaseService _baseService;
        private readonly ISerialTrackerService _serialTrackerService;
        #endregion

        #region Public Constructor(s)
        public RawMaterialService(AppDbContext context, IBaseService baseService, ISerialTrackerService serialTrackerService)
        {
            _context = context;
            _baseService = baseService;
            _serialTrackerService = serialTrackerService;
        }
        #endregion

        #region Public Method(s)
        public async Task<Result<List<RawMaterialResponseModel>>> GetAllRawMaterialsAsync()
        {
            try
            {
                // Passes false, the same flag that IncludeDeleted feeds into GetPagination.
                var result = await GetQuery(false).OrderBy(r=>r.RmCode).ToListAsync();

                return Result<List<RawMaterialResponseModel>>.Success(result, "Success");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Result<PagingResponse<RawMaterialResponseModel>>> GetPagination(RawMaterialListRequestModel request)
        {
            try
            {
                // The steps run in order: the keyword filter on the GetQuery result, then sorting,
                // then ToPageResponse cuts the requested page, so page boundaries depend on both
                // the search and the sort.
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

        public async Task<Result<RawMaterialResponseModel>> GetRawMaterialByIdAsync(int id)
        {
            try
            {
                // Soft-deleted rows are excluded, so a deleted id gives NotFound instead of the
                // record.
                var item = await _context.RawMaterials
                    .FirstOrDefaultAsync(r => r.Id == id && !r.DelFg);

                if (item == null)
                {
                    return Result<RawMaterialResponseModel>.NotFoundError("{0} is not found.".Format("Raw Material"));
                }

                var result = item.Adapt<RawMaterialResponseModel>();
                return Result<RawMaterialResponseModel>.Success(result, "Success");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Result<RawMaterialResponseModel>> CreateRawMaterialAsync(RawMaterialRequestModel request)
        {
            
            // The transaction is disposed when the method ends, and the early returns below leave
            // without committing.
            using var transaction = await _context.Database.BeginTransactionAsync();

            try
            {
                // Checked first, so a clashing name returns before any code is generated or any
                // row is inserted.
                if (await IsDuplicate(request))
                {
                    return Result<RawMaterialResponseModel>.DuplicateRecordError("{0} is already existed.".Format("Raw Material Name"));
                }

                // The callback reports whether any raw material already uses a code. It has no
                // DelFg filter, so deleted rows count too.
                var generatedCode = await _serialTrackerService.GenerateUniqueSerialCodeAsync("RM", async code =>
               {
                   return await _context.RawMaterials.AnyAsync(x => x.RmCode == code);
               });


                if (string.IsNullOrEmpty(generatedCode))
                {
                    return Result<RawMaterialResponseModel>.BadRequestError("Invalid serial tracker code.");
                }


                // RmCode is overwritten right after mapping, so the request's "XXX" default never
                // reaches the table.
                var model = request.Adapt<RawMaterial>();
                model.RmCode = generatedCode;
                // CreatedBy comes from the request. CreatedDate is set here, and DelFg is forced
                // to false so the new row is live.
                model.CreatedDate = _baseService.CurrentMyanmarDateTime;
                model.DelFg = false;

                await _context.RawMaterials.AddAsync(model);
                await _context.SaveChangesAsync();

                // The commit happens only after SaveChangesAsync succeeds, and the success result
                // carries a message but no data.
                await transaction.CommitAsync();
                return Result<RawMaterialResponseModel>.Success("{0} is created successfully.".Format("Raw Material"));
            }
            catch (Exception)
            {
                // Any failure, from the code-existence check through the save, is rolled back
                // before the exception is rethrown.
                await transaction.RollbackAsync();
                throw;
            }
        }

        public async Task<Result<RawMaterialResponseModel>> UpdateRawMaterialAsync(RawMaterialRequestModel request)
        {
            try
            {
                // This runs before the existence lookup, so a clashing name returns
                // DuplicateRecordError even when the id is not found.
                if (await IsDuplicate(request))
                {
                    return Result<RawMaterialResponseModel>.DuplicateRecordError("{0} is already existed.".Format("Raw Material Name"));
                }

                var item = await _context.RawMaterials
                    .FirstOrDefaultAsync(r => r.Id == request.Id && !r.DelFg);

                if (item == null)
                {
                    return Result<RawMaterialResponseModel>.NotFoundError("{0} is not found.".Format("Raw Material"));
                }

                // Mapster copies every request field onto the tracked entity; the stored RmCode is
                // kept, so a client cannot change it on update.
                var rmCode = item.RmCode;
                request.Adapt(item);
                item.RmCode = rmCode;

                // An empty stored code is replaced with the placeholder so the
                // column never holds blank text.
                if (string.IsNullOrWhiteSpace(item.RmCode))
                {
                    item.RmCode = "XXX";
                }

                // CreatedDate is not a field of the request model, so the mapping leaves it
                // unchanged, and only ModifiedDate is stamped here.
                item.ModifiedDate = _baseService.CurrentMyanmarDateTime;

                _context.RawMaterials.Update(item);
                await _context.SaveChangesAsync();

                return Result<RawMaterialResponseModel>.Success("{0} is updated successfully.".Format("Raw Material"));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The row stays in the table with DelFg set to true, so later lookups by id and
        /// IsDuplicate skip it.
        /// </summary>
        public async Task<Result<RawMaterialResponseModel>> DeleteRawMaterialAsync(int id)
        {
            try
            {
                var item = await _context.RawMaterials
                    .FirstOrDefaultAsync(r => r.Id == id && !r.DelFg);

                if (item == null)
                {
                    return Result<RawMaterialResponseModel>.NotFoundError("{0} is not found.".Format("Raw Material"));
                }

                item.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                item.DelFg = true;

                _context.RawMaterials.Update(item);
                await _context.SaveChangesAsync();

                return Result<RawMaterialResponseModel>.Success("{0} is deleted successfully.".Format("Raw Material"));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Compares trimmed, lower-cased names among live rows, so a stored "Salt" clashes with "
        /// salt ". When Id is above zero, the record itself is left out, so an update that keeps
        /// its own name passes.
        /// </summary>
        private async Task<bool> IsDuplicate(RawMaterialRequestModel requestModel)
        {
            var query =  _context.RawMaterials
                .Where(x => !x.DelFg && x.Name.Trim().ToLower() == requestModel.Name.Trim().ToLower());

            if (requestModel.Id > 0)
            {
                query = query.Where(x => x.Id != requestModel.Id);
            }

            return await query.AnyAsync();
        }
        #endregion

        #region Private Method(s)
        /// <summary>
        /// Property names of RawMaterialResponseModel that the keyword search looks in. Id,
        /// MinStockLevel and the audit fields are not searched.
        /// </summary>
        private List<string> GetSearchableColumns() =>
            new()
            {
                nameof(RawMaterialResponseModel.RmCode),
                nameof(RawMaterialResponseModel.Name),
                nameof(RawMaterialResponseModel.CategoryName),
                nameof(RawMaterialResponseModel.UnitName),
                nameof(RawMaterialResponseModel.Remark),
            };
        #endregion
    }
}
