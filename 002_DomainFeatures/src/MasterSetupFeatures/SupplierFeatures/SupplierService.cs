/*
 * Reads, creates, updates and soft-deletes supplier records and keeps each supplier's linked
 * supply categories in step with the request. Every read path maps suppliers to
 * SupplierResponseModel and then calls AttachSupplyCategoriesAsync, which loads the links for the
 * whole batch in one query. Create and update run inside a database transaction: the supplier row
 * is saved, then SyncSupplyCategoriesAsync stages category link changes, which the following
 * SaveChangesAsync writes before the commit. Deletion and the category links both use the DelFg
 * flag rather than removing rows, so every query filters on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Database.AppDbContextModels;
using Domain.Features.SerialTrackerFeatures;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.SupplierFeatures
{
    public class SupplierService : ISupplierService
    {
        private readonly AppDbContext _context;
        private readonly IBaseService _baseService;
        /// <summary>
        /// Supplies the generated "SUP" codes for new suppliers; the uniqueness check runs against
        /// the Suppliers table.
        /// </summary>
        private readonly ISerialTrackerService _serialTrackerService;    
        public SupplierService(AppDbContext context, IBaseService baseService, ISerialTrackerService serialTrackerService)
        {
            _context = context;
            _baseService = baseService;
            _serialTrackerService = serialTrackerService;
        }

        #region "Database Methods"
        public async Task<Result<List<SupplierResponseModel>>> GetAllSuppliersAsync(SupplierGetAllRequestModel request)
        {
            try
            {
                IQueryable<Supplier> q = _context.Suppliers.Where(r => !r.DelFg);
                if (request.ActiveOnly)
                    q = q.Where(r => r.IsActive != false || r.Id == request.IncludeSupplierId);
                List<Supplier> items = await q.OrderBy(r => r.Name).ToListAsync();
                var supplierList = items.Adapt<List<SupplierResponseModel>>();
                await AttachSupplyCategoriesAsync(supplierList);
                return Result<List<SupplierResponseModel>>.Success(supplierList, "Success");
            }
            catch (Exception) { throw; }
        }

        public async Task<Result<PagingResponse<SupplierResponseModel>>> GetPagination(SupplierListRequestModel request)
        {
            try
            {
                // Build base query
                IQueryable<SupplierResponseModel> query = GetQuery(includeDeleted: request.IncludeDeleted);

                // Apply search using accessible columns from the page settings
                var searchableColumns = GetSearchableColumns();
                // Searching and sorting run on the projected response model, so the column names
                // must be SupplierResponseModel property names.
                query = query.Search(request.PageSetting, searchableColumns);

                // Apply sorting including related columns
                query = query.Sort(request.PageSetting);

                // Paginate 
                var paginatedData = query.ToPageResponse(request.PageSetting);

                // Attach SupplyCategories to each supplier after pagination
                if (paginatedData != null && paginatedData.IsSuccess && paginatedData.Data != null && paginatedData.Data.DataList != null)
                {
                    // Categories are attached after paging, so links are only loaded for the
                    // suppliers on the returned page.
                    await AttachSupplyCategoriesAsync(paginatedData.Data.DataList);
                }
                return paginatedData;
            }
            catch (Exception) { throw; }
        }

        public async Task<Result<SupplierResponseModel>> GetSupplierByIdAsync(int id)
        {
            try
            {
                Supplier? entity = await _context.Suppliers.FirstOrDefaultAsync(r => r.Id == id && r.DelFg == false);
                if (entity is null)
                {
                    return Result<SupplierResponseModel>.NotFoundError(
                        "{0} is not found.".Format("Supplier"));
                }

                var model = entity.Adapt<SupplierResponseModel>();
                // Reuses the batch loader with a one-item list, so a supplier with no active links
                // gets an empty SupplyCategories list.
                await AttachSupplyCategoriesAsync(new List<SupplierResponseModel> { model });
                return Result<SupplierResponseModel>.Success(model, "Success");
            }
            catch (Exception) { throw; }
        }

        public async Task<Result<SupplierResponseModel>> CreateSupplierAsync(SupplierRequestModel request)
        {
            using var transaction = await _context.Database.BeginTransactionAsync();
            try
            {
                // On create the request Id is expected to be 0, so IsDuplicate compares the name
                // against every non-deleted supplier.
                if (await IsDuplicate(request))
                    return Result<SupplierResponseModel>.DuplicateRecordError("{0} is already existed.".Format("Supplier Name"));

                // Generate unique serial code for supplier
                string? supplierCode = await _serialTrackerService.GenerateUniqueSerialCodeAsync("SUP", async (code) => await _context.Suppliers.AnyAsync(x => x.SupplierCode == code));
                
                if (string.IsNullOrEmpty(supplierCode))
                    return Result<SupplierResponseModel>.BadRequestError("Invalid serial tracker code.");
                    
                Supplier supplierEntity = request.Adapt<Supplier>();
                // Forcing Id to 0 lets the database assign the key rather than taking any Id the
                // request carried.
                supplierEntity.Id = 0;
                supplierEntity.SupplierCode = supplierCode;
                supplierEntity.CreatedDate = _baseService.CurrentMyanmarDateTime;
                supplierEntity.DelFg = false;
                
		    	await _context.Suppliers.AddAsync(supplierEntity);
                    // This first save is needed so EF fills in the generated supplierEntity.Id
                    // before the category links are created with it.
                    await _context.SaveChangesAsync();

                await SyncSupplyCategoriesAsync(supplierEntity.Id, request.SupplyCategoryIds, request.CreatedBy);
                
                // Writes the category link rows that SyncSupplyCategoriesAsync only staged in the
                // change tracker.
                await _context.SaveChangesAsync();

                await transaction.CommitAsync();

                return Result<SupplierResponseModel>.Success("{0} is created successfully.".Format("Supplier"));
            }
		    catch (Exception) { await transaction.RollbackAsync(); throw; }
        }

        public async Task<Result<SupplierResponseModel>> UpdateSupplierAsync(SupplierRequestModel request)
        {
            using var transaction = await _context.Database.BeginTransactionAsync();
            try
            {
                // The duplicate check skips the supplier's own Id, so saving an unchanged name
                // does not fail.
                if (await IsDuplicate(request)) return Result<SupplierResponseModel>.DuplicateRecordError("{0} is already existed.".Format("Supplier Name"));

                var exist = await _context.Suppliers.FirstOrDefaultAsync(r => r.Id == request.Id && r.DelFg == false);
                if (exist is null) return Result<SupplierResponseModel>.NotFoundError("{0} is not found.".Format("Supplier"));

                string? existingSerialCode = exist.SupplierCode;
                // Adapt copies every mapped request field onto the tracked entity, including
                // SupplierCode, so the stored code is put back on the next line.
                request.Adapt(exist);
                exist.SupplierCode = existingSerialCode;
                
                exist.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                // Update marks the whole entity as modified, so every mapped column is written,
                // not only the changed ones.
                _context.Suppliers.Update(exist);

                // Uses ModifiedBy as the actor when present, otherwise falls back to CreatedBy.
                await SyncSupplyCategoriesAsync(exist.Id, request.SupplyCategoryIds, request.ModifiedBy ?? request.CreatedBy);
                
                await _context.SaveChangesAsync();

                await transaction.CommitAsync();

                return Result<SupplierResponseModel>.Success("{0} is updated successfully.".Format("Supplier"));
            }
            catch (Exception) { await transaction.RollbackAsync(); throw; }
        }

        /// <summary>
        /// Soft deletes/restores SupplierSupplyCategory rows so the row set for a
        /// supplier exactly matches requestedCategoryIds (can contain categories that
        /// have never been linked before — those get inserted).
        /// </summary>
        private async Task SyncSupplyCategoriesAsync(int supplierId, List<int> requestedCategoryIds, int? actorId)
        {
            // Non-positive ids and duplicates are dropped. The list must not be null. For example
            // [2, 4, 4, 0] becomes {2, 4}.
            var wanted = requestedCategoryIds.Where(id => id > 0).Distinct().ToHashSet();
            var now = _baseService.CurrentMyanmarDateTime;

            // AsTracking makes sure the flag changes below are saved even if the context defaults
            // to no-tracking queries; deleted rows are loaded too so they can be restored instead
            // of duplicated.
            var existing = await _context.SupplierSupplyCategories
                .AsTracking()
                .Where(x => x.SupplierId == supplierId)
                .ToListAsync();

            // Example: rows for categories 1 (deleted), 2 (active), 3 (active) with wanted {2, 4}:
            // 1 stays deleted, 2 is unchanged, 3 is soft-deleted, and only 4 is left to insert.
            foreach (var row in existing)
            {
                if (row.DelFg && wanted.Contains(row.CategoryId))
                {
                    row.DelFg = false;
                    row.ModifiedDate = now;
                    row.ModifiedBy = actorId;
                }
                else if (!row.DelFg && !wanted.Contains(row.CategoryId))
                {
                    row.DelFg = true;
                    row.ModifiedDate = now;
                    row.ModifiedBy = actorId;
                }
                // Every category that already has a row, deleted or not, is removed from the set,
                // so the insert loop only creates rows that never existed for this supplier.
                wanted.Remove(row.CategoryId);
            }

            // Rows are only added to the context here; the caller's SaveChangesAsync writes them
            // inside its transaction.
            foreach (var categoryId in wanted)
            {
                await _context.SupplierSupplyCategories.AddAsync(new SupplierSupplyCategory
                {
                    SupplierId = supplierId,
                    CategoryId = categoryId,
                    DelFg = false,
                    CreatedDate = now,
                    CreatedBy = actorId
                });
            }
        }

        /// <summary>
        /// Bulk-loads the (non-deleted) SupplierSupplyCategory rows for the given
        /// suppliers in one query and assigns them to SupplyCategories.
        /// </summary>
        private async Task AttachSupplyCategoriesAsync(List<SupplierResponseModel> suppliers)
        {
            // Returning early skips a database round trip for an empty page or list.
            if (suppliers.Count == 0) return;

            var supplierIds = suppliers.Select(s => s.Id).ToList();
            // supplierIds.Contains translates to an IN filter, and the inner join also drops links
            // whose category is soft-deleted.
            var rows = await _context.SupplierSupplyCategories
                .Where(l => !l.DelFg && supplierIds.Contains(l.SupplierId))
                .Join(_context.Categories.Where(c => !c.DelFg),
                      l => l.CategoryId,
                      c => c.Id,
                      (l, c) => new
                      {
                          l.SupplierId,
                          Category = new SupplierSupplyCategoryResponseModel
                          {
                              CategoryId = c.Id,
                              CateCode = c.CateCode,
                              Name = c.Name
                          }
                      })
                .ToListAsync();

            // Each supplier's categories are ordered by CateCode, so the list order is stable
            // across calls.
            var lookup = rows.GroupBy(x => x.SupplierId)
                             .ToDictionary(g => g.Key,
                                           g => g.Select(x => x.Category).OrderBy(c => c.CateCode).ToList());

            foreach (var s in suppliers)
            {
                // Suppliers without any surviving link get an empty list rather than null.
                s.SupplyCategories = lookup.TryGetValue(s.Id, out var cats) ? cats : new();
            }
        }

        public async Task<Result<SupplierResponseModel>> DeleteSupplierAsync(int id)
        {
            try
            {
                var supplier = await _context.Suppliers.FirstOrDefaultAsync(r => r.Id == id && r.DelFg == false);
                if (supplier is null)
                    return Result<SupplierResponseModel>.NotFoundError("{0} is not found.".Format("Supplier"));

                // Guard: ensure this supplier is not referenced by any non-deleted RmPurchase
                bool hasPurchases = await _context.RmPurchases
                    .AnyAsync(p => p.SupplierId == id && !p.DelFg);

                // A supplier still used by any non-deleted RmPurchase cannot be deleted, and a
                // validation error is returned instead.
                if (hasPurchases)
                    return Result<SupplierResponseModel>.ValidationError("ဤပေးသွင်းသူသည် အဝယ်စာရင်းများတွင် အသုံးပြုနေဆဲဖြစ်၍ ဖျက်သိမ်း၍ မရပါ။");

                supplier.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                // Only the supplier row is flagged; its SupplierSupplyCategory rows keep their
                // current DelFg values.
                supplier.DelFg = true;
                _context.Suppliers.Update(supplier);
                await _context.SaveChangesAsync();

                return Result<SupplierResponseModel>.Success("{0} is deleted successfully.".Format("Supplier"));
            }
            catch (Exception) { throw; }
        }
        #endregion "Database Methods"

        #region "Other Methods"
        private async Task<bool> IsDuplicate(SupplierRequestModel requestModel)
        {
            // Names are compared after trimming and lower-casing, so " Acme " and "acme" count as
            // the same supplier name; soft-deleted suppliers are ignored.
            var q = _context.Suppliers.Where(x => !x.DelFg && x.Name.Trim().ToLower() == requestModel.Name.Trim().ToLower());
            // A positive Id means an update, so the record being edited is excluded from the
            // match.
            if (requestModel.Id > 0)
            {
                q = q.Where(x => x.Id != requestModel.Id);
            }
            return await q.AnyAsync();
        }

        /// <summary>
        /// Returns the collection of searchable column names to use with OtherExtensions.Search.
        /// </summary>
        private List<string> GetSearchableColumns()
        {
            // Each entry must match a property set in the GetQuery projection, otherwise the
            // search has no column to look at.
            return new List<string>
            {
                "SupplierCode",
                "Name",
                "ContactPerson",
                "Phone",
                "Email",
                "Address"
            };
        }
        private IQueryable<SupplierResponseModel> GetQuery(bool includeDeleted = false)
        {
            IQueryable<Supplier> q = _context.Suppliers.AsQueryable();
            // includeDeleted lets the paged list show soft-deleted suppliers alongside active
            // ones.
            if (!includeDeleted)
            {
                q = q.Where(x => x.DelFg == false);
            }

            // Project to response model so Search/Sort by response property names works (e.g. SupplierCode)
            IQueryable<SupplierResponseModel> models = q.Select(x => new SupplierResponseModel {
                SupplierCode = x.SupplierCode,
                    Name = x.Name,
                    ContactPerson = x.ContactPerson,
                    Phone = x.Phone,
                    Email = x.Email,
                    Address = x.Address,
                    BankAccountDetails = x.BankAccountDetails,
                    PaymentCurrency = x.PaymentCurrency,
                    ExchangeRate = x.ExchangeRate,
                    Remark = x.Remark,
                    IsActive = x.IsActive != false,
                    DelFg = x.DelFg,
                    CreatedDate = x.CreatedDate,
                    CreatedBy = x.CreatedBy ?? 0,
                    ModifiedDate = x.ModifiedDate,
                    ModifiedBy = x.ModifiedBy,
                    Id = x.Id
            } );
            // In the projection a null IsActive reads as true and a null CreatedBy reads as 0;
            // SupplyCategories is not filled here and is attached after paging.
            return models;
        }
        #endregion
    }
}
