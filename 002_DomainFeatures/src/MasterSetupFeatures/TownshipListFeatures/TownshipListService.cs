/*
 * Implements create, read, update, soft delete and paged listing for township records in
 * AppDbContext.TownshipLists. Reads skip rows whose DelFg is true, and delete sets that flag
 * instead of removing the row. Create takes its village code from ISerialTrackerService inside a
 * database transaction. Update keeps the client's code but first checks it against other live
 * rows, ignoring case and surrounding spaces. Entities map to TownshipListResponseModel through
 * Mapster, except in the paged query, which projects inside the database query; outcomes come back
 * as Result values and exceptions are rethrown.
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

namespace Domain.Features.MasterSetupFeatures.TownshipListFeatures
{
    public class TownshipListService : ITownshipListService
    {
        private readonly AppDbContext _context;
        private readonly IBaseService _baseService;
        private readonly ISerialTrackerService _serialTrackerService;


        public TownshipListService(AppDbContext context, IBaseService baseService, ISerialTrackerService serialTrackerService)
        {
            _context = context;
            _baseService = baseService;
            _serialTrackerService = serialTrackerService;

        }

        public async Task<Result<List<TownshipListResponseModel>>> GetAllTownshipListsAsync()
        {
            try
            {
                // Only live rows are loaded, ordered by VillageCode, and the whole set is fetched
                // before Mapster maps it.
                var data = await _context.TownshipLists
                    .Where(r => r.DelFg == false)
                    .OrderBy(r => r.VillageCode)
                    .ToListAsync();

                return Result<List<TownshipListResponseModel>>.Success(
                    data.Adapt<List<TownshipListResponseModel>>(),
                    "Success");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Result<PagingResponse<TownshipListResponseModel>>> GetPagination(TownshipListListRequestModel request)
        {
            try
            {
                // The order matters: filtering and projection come first, so search and sort work
                // on response-model property names, and paging is applied last.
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

        public async Task<Result<TownshipListResponseModel>> GetTownshipListByIdAsync(int id)
        {
            try
            {
                // A soft-deleted row is treated like a missing one and yields NotFoundError.
                var data = await _context.TownshipLists
                    .Where(r => r.Id == id && r.DelFg == false)
                    .FirstOrDefaultAsync();

                if (data == null)
                {
                    return Result<TownshipListResponseModel>.NotFoundError(
                        "{0} is not found.".Format("TownshipList"));
                }

                return Result<TownshipListResponseModel>.Success(
                    data.Adapt<TownshipListResponseModel>(),
                    "Success");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Result<TownshipListResponseModel>> CreateTownshipListAsync(TownshipListRequestModel request)
        {
            // The transaction covers code generation and the insert; early returns leave it
            // uncommitted when the using declaration disposes it.
            using var transaction = await _context.Database.BeginTransactionAsync();
            try
            {
                // Only Name and TownshipName are checked, because any VillageCode the client sends
                // is replaced below.
                if (string.IsNullOrWhiteSpace(request.Name) || string.IsNullOrWhiteSpace(request.TownshipName))
                {
                    return Result<TownshipListResponseModel>.ValidationError("လိုအပ်သော အချက်အလက်များကို ပြည့်စုံစွာ ဖြည့်သွင်းပါ။");
                }

                // The callback tells the generator whether a candidate code is taken, checking
                // every row including deleted ones, so a retired code is not handed out again.
                var newCode = await _serialTrackerService.GenerateUniqueSerialCodeAsync(
                    "V",
                    async (code) => await _context.TownshipLists.AnyAsync(x => x.VillageCode == code));

                // A null or empty code stops creation before anything is added.
                if (string.IsNullOrEmpty(newCode))
                {
                    return Result<TownshipListResponseModel>.BadRequestError("Invalid serial tracker code.");
                }

                // Mapster copies the matching request members first, then the assignments below
                // overwrite code, fee and audit fields.
                var entity = request.Adapt<TownshipList>();
                entity.VillageCode = newCode;
                // A null fee is stored as 0.
                entity.DeliveryFee=request.DeliveryFee.GetValueOrDefault();
                entity.CreatedDate = _baseService.CurrentMyanmarDateTime;
                entity.CreatedBy = request.CreatedBy;
                entity.DelFg = false;

                await _context.TownshipLists.AddAsync(entity);
                await _context.SaveChangesAsync();
                await transaction.CommitAsync();
                return Result<TownshipListResponseModel>.Success(
                    entity.Adapt<TownshipListResponseModel>(),
                    "{0} is created successfully.".Format("TownshipList"));
            }
            catch (Exception)
            {
                // Any failure after the transaction began is rolled back before the exception
                // propagates.
                await transaction.RollbackAsync();
                throw;
            }
        }

        public async Task<Result<TownshipListResponseModel>> UpdateTownshipListAsync(TownshipListRequestModel request)
        {
            try
            {
                // Note: The ID is in the request model for updates.
                if (string.IsNullOrWhiteSpace(request.VillageCode) || string.IsNullOrWhiteSpace(request.Name) || string.IsNullOrWhiteSpace(request.TownshipName))
                {
                    return Result<TownshipListResponseModel>.ValidationError("လိုအပ်သော အချက်အလက်များကို ပြည့်စုံစွာ ဖြည့်သွင်းပါ။");
                }
                // The duplicate check runs before the record is loaded and excludes the request's
                // own Id, so keeping an unchanged code passes, while a code held by another live
                // row returns DuplicateRecordError even when the Id does not exist.
                if (await IsDuplicateVillageCode(request))
                {
                    return Result<TownshipListResponseModel>.DuplicateRecordError("{0} is already existed.".Format("Village Code"));
                }

                var entity = await _context.TownshipLists
                    .Where(r => r.Id == request.Id && r.DelFg == false)
                    .FirstOrDefaultAsync();

                if (entity == null)
                {
                    return Result<TownshipListResponseModel>.NotFoundError(
                        "{0} is not found.".Format("TownshipList"));
                }


                // Copies matching request members onto the tracked entity, then re-sets
                // VillageCode trimmed, so " V001 " is stored as "V001".
                request.Adapt(entity);
                entity.VillageCode = request.VillageCode.Trim();
                // Only ModifiedDate is stamped; the request has no CreatedDate member, so the
                // mapping keeps the original creation time.
                entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                _context.TownshipLists.Update(entity);
                await _context.SaveChangesAsync();
                return Result<TownshipListResponseModel>.Success(
                    entity.Adapt<TownshipListResponseModel>(),
                    "{0} is updated successfully.".Format("TownshipList"));
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Result<TownshipListResponseModel>> DeleteTownshipListAsync(int id)
        {
            try
            {
                // Rows already deleted are not found, so deleting twice returns NotFoundError.
                var data = await _context.TownshipLists
                    .Where(r => r.Id == id && r.DelFg == false)
                    .FirstOrDefaultAsync();

                if (data == null)
                {
                    return Result<TownshipListResponseModel>.NotFoundError(
                        "{0} is not found.".Format("TownshipList"));
                }

                // The row stays in the table, and GetQuery with includeDeleted can still return
                // it.
                data.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                data.DelFg = true;
                _context.TownshipLists.Update(data);
                await _context.SaveChangesAsync();
                return Result<TownshipListResponseModel>.Success(
                    "{0} is deleted successfully.".Format("TownshipList"));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Checks for duplicated VillageCode (case-insensitive).
        /// Optionally ignore the record with excludeId to allow update.
        /// </summary>
        private async Task<bool> IsDuplicateVillageCode(TownshipListRequestModel requestModel)
        {
            return await IsDuplicateVillageCode(requestModel.VillageCode, requestModel.Id);
        }
        private async Task<bool> IsDuplicateVillageCode(string villageCode,int excludeId=0)
        {
            // Both sides are trimmed and lower-cased, so " v001 " and "V001" both compare as
            // "v001" and count as duplicates; only rows with DelFg false are considered.
            var code = villageCode.Trim().ToLower();

            var query = _context.TownshipLists
                .Where(x => !x.DelFg && x.VillageCode.Trim().ToLower() == code);

            // Only positive ids are excluded, so an Id of 0 is checked against every live row.
            if (excludeId > 0)
            {
                query = query.Where(x => x.Id != excludeId);
            }

            return await query.AnyAsync();
        }




        private List<string> GetSearchableColumns()
        {
            // These names must match TownshipListResponseModel properties because search runs on
            // the projected query; DeliveryFee and the audit fields are not searched.
            return new List<string>
            {
                "VillageCode",
                "Name",
                "TownshipName",
                "Remark"
            };
        }

        private IQueryable<TownshipListResponseModel> GetQuery(bool includeDeleted = false)
        {
            var query = _context.TownshipLists.AsQueryable();

            if (!includeDeleted)
                query = query.Where(x => !x.DelFg);

            // A null CreatedBy becomes 0 because the response property is not nullable.
            return query.Select(x => new TownshipListResponseModel
            {
                Id = x.Id,
                VillageCode = x.VillageCode,
                Name = x.Name,
                TownshipName = x.TownshipName,
                DeliveryFee = x.DeliveryFee,
                Remark = x.Remark,
                DelFg = x.DelFg,
                CreatedDate = x.CreatedDate,
                CreatedBy = x.CreatedBy ?? 0,
                ModifiedDate = x.ModifiedDate,
                ModifiedBy = x.ModifiedBy
            });
}
    }
}
