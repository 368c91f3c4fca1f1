/*
 * Records finished-goods production runs and keeps each product's stock balance in step with them,
 * alongside read queries for lists, pages, single records, raw-material consumptions and
 * raw-material issues. Create and update both run ValidateRequestAsync first, then, inside one
 * database transaction, write the production row, its consumption rows and the stock-balance
 * adjustment, committing only after the last SaveChangesAsync. Stock figures move by the net good
 * quantity (produced minus damaged) and by the damaged quantity; update reverses the old figures
 * and applies the new ones through ApplyProductStockDeltaAsync. Both writes read the saved record
 * back through GetQuery before returning it.
 */
using Database;
using Database.AppDbContextModels;
using Domain.Features.InventoryFeatures.RawMaterialIssueFeatures;
using Domain.Features.SerialTrackerFeatures;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Domain.Features.InventoryFeatures.FinishedGoodsProductionFeatures
{
    public partial class FinishedGoodsProductionService : IFinishedGoodsProductionService
    {
        /// <summary>
        /// Shared by every query and write; the transactions are opened on its Database, so each
        /// SaveChangesAsync inside a write belongs to that transaction.
        /// </summary>
        private readonly AppDbContext _context;
        private readonly IBaseService _baseService;
        /// <summary>
        /// Used here only to produce the unique ProductionNo for a new production.
        /// </summary>
        private readonly ISerialTrackerService _serialTrackerService;

        public FinishedGoodsProductionService(
            AppDbContext context,
            IBaseService baseService,
            ISerialTrackerService serialTrackerService)
        {
            _context = context;
            _baseService = baseService;
            _serialTrackerService = serialTrackerService;
        }

        /// <summary>
        /// Returns non-deleted records without paging; a null or whitespace term returns all of
        /// them, otherwise the trimmed keyword is matched as a substring of the number, product
        /// code, product name or, when set, the inspector's name.
        /// </summary>
        public async Task<Result<List<FinishedGoodsProductionResponseModel>>> GetListAsync(string searchTerm)
        {
            var query = GetQuery(includeDeleted: false);
            if (!string.IsNullOrWhiteSpace(searchTerm))
            {
                var keyword = searchTerm.Trim();
                query = query.Where(x => x.ProductionNo.Contains(keyword)
                    || x.ProductCode.Contains(keyword)
                    || x.ProductName.Contains(keyword)
                    || (x.InspectorStaffName != null && x.InspectorStaffName.Contains(keyword)));
            }

            return Result<List<FinishedGoodsProductionResponseModel>>
                .Success(await query.ToListAsync(), "Success");
        }

        /// <summary>
        /// Nothing is awaited: Search, Sort and ToPageResponse run synchronously and the result is
        /// wrapped in a completed task. Unlike GetListAsync, the caller chooses through
        /// IncludeDeleted whether soft-deleted rows appear.
        /// </summary>
        public Task<Result<PagingResponse<FinishedGoodsProductionResponseModel>>> GetPagination(FinishedGoodsProductionListRequestModel request)
        {
            var query = GetQuery(request.IncludeDeleted);
            var searchColumns = new List<string>
            {
                "ProductionNo",
                "ProductCode",
                "ProductName",
                "CategoryName",
                "UnitName",
                "InspectorStaffName"
            };

            var result = query
                .Search(request.PageSetting, searchColumns)
                .Sort(request.PageSetting)
                .ToPageResponse(request.PageSetting);

            return Task.FromResult(result);
        }

        public async Task<Result<FinishedGoodsProductionResponseModel>> GetByIdAsync(int id)
        {
            // Deleted rows are included in the query and then rejected by the DelFg check, so a
            // soft-deleted id gets the same not-found result as an id that does not exist.
            var item = await GetQuery(includeDeleted: true)
                .FirstOrDefaultAsync(x => x.Id == id);

            if (item == null || item.DelFg)
            {
                return Result<FinishedGoodsProductionResponseModel>.NotFoundError("ထုတ်ကုန် စာရင်း မတွေ့ပါ။");
            }

            return Result<FinishedGoodsProductionResponseModel>.Success(item, "Success");
        }

        public async Task<Result<List<ProductionRmConsumptionResponseModel>>> GetConsumptionsAsync(int productionId)
        {
            // The production id is not checked, so an unknown id returns an empty list as a
            // success.
            var items = await GetConsumptionQuery()
                .Where(x => x.FinishedGoodsProductionId == productionId)
                .ToListAsync();

            return Result<List<ProductionRmConsumptionResponseModel>>.Success(items, "Success");
        }

        public async Task<Result<List<RawMaterialIssueResponseModel>>> GetAvailableRawMaterialIssuesAsync(int? productId)
        {
            var query = GetAvailableRawMaterialIssueQuery();

            // The product filter is only a preference: for example, productId 7 with no matching
            // issues, or a null or 0 productId, falls through to the full unfiltered list.
            if (productId.HasValue && productId.Value > 0)
            {
                var productMatchedItems = await query
                    .Where(x => x.ProductId == productId.Value)
                    .ToListAsync();

                if (productMatchedItems.Count > 0)
                {
                    return Result<List<RawMaterialIssueResponseModel>>.Success(productMatchedItems, "Success");
                }
            }

            var items = await query.ToListAsync();

            return Result<List<RawMaterialIssueResponseModel>>.Success(items, "Success");
        }

        public async Task<Result<FinishedGoodsProductionResponseModel>> CreateProductionAsync(FinishedGoodsProductionRequestModel request)
        {
            // If a validation or serial-code check returns early, the transaction is disposed
            // without a commit and is rolled back; nothing has been written at that point.
            using var transaction = await _context.Database.BeginTransactionAsync();

            try
            {
                var validationMessage = await ValidateRequestAsync(request);
                if (validationMessage != null)
                {
                    return Result<FinishedGoodsProductionResponseModel>.ValidationError(validationMessage);
                }

                var now = _baseService.CurrentMyanmarDateTime;
                // The callback reports whether a candidate code is already used by a production,
                // so the generator can avoid handing out a ProductionNo that exists.
                var productionNo = await _serialTrackerService.GenerateUniqueSerialCodeAsync(
                    "PRD",
                    code => _context.FinishedGoodsProductions.AnyAsync(x => x.ProductionNo == code));

                if (string.IsNullOrWhiteSpace(productionNo))
                {
                    return Result<FinishedGoodsProductionResponseModel>.BadRequestError("Invalid serial tracker code.");
                }

                // Validation guarantees 0 <= DamagedQty <= ProducedQty, so this is never negative;
                // for example, 100 produced with 5 damaged gives 95.
                var netGoodQty = request.ProducedQty - request.DamagedQty;
                var production = new FinishedGoodsProduction
                {
                    ProductionNo = productionNo,
                    ProductId = request.ProductId,
                    ProductionDate = request.ProductionDate == default ? DateOnly.FromDateTime(now) : request.ProductionDate,
                    ProducedQty = request.ProducedQty,
                    DamagedQty = request.DamagedQty,
                    NetGoodQty = netGoodQty,
                    InspectorStaffId = request.InspectorStaffId,
                    WasteRemark = request.WasteRemark,
                    Remark = request.Remark,
                    CreatedDate = now,
                    CreatedBy = request.CreatedBy == 0 ? null : request.CreatedBy,
                    DelFg = false
                };

                await _context.FinishedGoodsProductions.AddAsync(production);
                // Saved before the consumptions are built so that production.Id holds its
                // database-generated key, which each consumption row uses as its foreign key.
                await _context.SaveChangesAsync();

                // Drops blank rows; after validation any non-blank row has both a material and a
                // positive quantity, so this keeps exactly the rows that were validated.
                var consumptions = request.RmConsumptions
                    .Where(x => x.RawMaterialId > 0 && x.UsedQty > 0)
                    .Select(x => new ProductionRmConsumption
                    {
                        FinishedGoodsProductionId = production.Id,
                        RmWithdrawalId = x.RmWithdrawalId,
                        RawMaterialId = x.RawMaterialId,
                        UsedQty = x.UsedQty,
                        Remark = x.Remark,
                        CreatedDate = now,
                        CreatedBy = request.CreatedBy == 0 ? null : request.CreatedBy,
                        DelFg = false
                    })
                    .ToList();

                if (consumptions.Count > 0)
                {
                    await _context.ProductionRmConsumptions.AddRangeAsync(consumptions);
                }

                // Tracking is requested so the increments below are detected and written by the
                // next SaveChangesAsync; only the product's non-deleted balance row is used.
                var stockBalance = await _context.ProductStockBalances
                    .AsTracking()
                    .FirstOrDefaultAsync(x => x.ProductId == request.ProductId && !x.DelFg);

                if (stockBalance == null)
                {
                    stockBalance = new ProductStockBalance
                    {
                        ProductId = request.ProductId,
                        CurrentBalance = 0,
                        TotalProduced = 0,
                        TotalDamaged = 0,
                        CreatedDate = now,
                        CreatedBy = request.CreatedBy == 0 ? null : request.CreatedBy,
                        DelFg = false
                    };

                    await _context.ProductStockBalances.AddAsync(stockBalance);
                }

                // With 100 produced and 5 damaged, CurrentBalance and TotalProduced each rise by
                // 95 and TotalDamaged by 5; a newly created row goes from 0 to those values.
                stockBalance.CurrentBalance += netGoodQty;
                stockBalance.TotalProduced += netGoodQty;
                stockBalance.TotalDamaged += request.DamagedQty;
                stockBalance.ModifiedDate = now;
                stockBalance.ModifiedBy = request.CreatedBy == 0 ? null : request.CreatedBy;

                // The second save writes the consumptions and the balance change together, and
                // committing afterwards makes the production row, its consumptions and the stock
                // change succeed or fail as one.
                await _context.SaveChangesAsync();
                await transaction.CommitAsync();

                // Read after the commit so the response is built from the stored data; FirstAsync
                // is used because the row has just been saved.
                var data = await GetQuery(includeDeleted: true)
                    .FirstAsync(x => x.Id == production.Id);

                return Result<FinishedGoodsProductionResponseModel>.Success(data, "ထုတ်ကုန် စာရင်း သိမ်းဆည်းပြီးပါပြီ။");
            }
            catch (DbUpdateException)
            {
                await transaction.RollbackAsync();
                return Result<FinishedGoodsProductionResponseModel>.SystemError("ထုတ်ကုန် စာရင်း စတော့ ပြင်ဆင်မှု မအောင်မြင်ပါ။");
            }
            catch (Exception)
            {
                await transaction.RollbackAsync();
                throw;
            }
        }

        public async Task<Result<FinishedGoodsProductionResponseModel>> UpdateProductionAsync(FinishedGoodsProductionRequestModel request)
        {
            using var transaction = await _context.Database.BeginTransactionAsync();

            try
            {
                // A missing or non-positive Id is rejected before validation or any database
                // lookup.
                if (request.Id <= 0)
                {
                    return Result<FinishedGoodsProductionResponseModel>.ValidationError("ထုတ်ကုန် စာရင်း မတွေ့ပါ။");
                }

                var validationMessage = await ValidateRequestAsync(request);
                if (validationMessage != null)
                {
                    return Result<FinishedGoodsProductionResponseModel>.ValidationError(validationMessage);
                }

                var production = await _context.FinishedGoodsProductions
                    .AsTracking()
                    .FirstOrDefaultAsync(x => x.Id == request.Id && !x.DelFg);

                if (production == null)
                {
                    return Result<FinishedGoodsProductionResponseModel>.NotFoundError("ထုတ်ကုန် စာရင်း မတွေ့ပါ။");
                }

                var now = _baseService.CurrentMyanmarDateTime;
                // The old product and quantities are captured before the entity is overwritten,
                // because the stock delta must remove exactly what this production added before.
                var oldProductId = production.ProductId;
                var oldNetGoodQty = production.NetGoodQty;
                var oldDamagedQty = production.DamagedQty;
                var newNetGoodQty = request.ProducedQty - request.DamagedQty;

                // Must run before the production fields below are changed; it only adjusts tracked
                // balance rows, which are saved by the single SaveChangesAsync further down.
                await ApplyProductStockDeltaAsync(oldProductId, request.ProductId, oldNetGoodQty, newNetGoodQty, oldDamagedQty, request.DamagedQty, now, request.ModifiedBy);

                production.ProductId = request.ProductId;
                production.ProductionDate = request.ProductionDate == default ? DateOnly.FromDateTime(now) : request.ProductionDate;
                production.ProducedQty = request.ProducedQty;
                production.DamagedQty = request.DamagedQty;
                production.NetGoodQty = newNetGoodQty;
                production.InspectorStaffId = request.InspectorStaffId;
                production.WasteRemark = request.WasteRemark;
                production.Remark = request.Remark;
                production.ModifiedDate = now;
                production.ModifiedBy = request.ModifiedBy;

                // Consumptions are replaced rather than matched: every current row is soft-deleted
                // and each request row is inserted fresh, so with 3 old rows and 2 submitted, 3
                // are flagged deleted and 2 are added, leaving the old rows as history.
                var oldConsumptions = await _context.ProductionRmConsumptions
                    .AsTracking()
                    .Where(x => x.FinishedGoodsProductionId == production.Id && !x.DelFg)
                    .ToListAsync();

                foreach (var item in oldConsumptions)
                {
                    item.DelFg = true;
                    item.ModifiedDate = now;
                    item.ModifiedBy = request.ModifiedBy;
                }

                var consumptions = request.RmConsumptions
                    .Where(x => x.RawMaterialId > 0 && x.UsedQty > 0)
                    .Select(x => new ProductionRmConsumption
                    {
                        FinishedGoodsProductionId = production.Id,
                        RmWithdrawalId = x.RmWithdrawalId,
                        RawMaterialId = x.RawMaterialId,
                        UsedQty = x.UsedQty,
                        Remark = x.Remark,
                        CreatedDate = now,
                        CreatedBy = request.ModifiedBy,
                        DelFg = false
                    })
                    .ToList();

                if (consumptions.Count > 0)
                {
                    await _context.ProductionRmConsumptions.AddRangeAsync(consumptions);
                }

                await _context.SaveChangesAsync();
                await transaction.CommitAsync();

                var data = await GetQuery(includeDeleted: true)
                    .FirstAsync(x => x.Id == production.Id);

                return Result<FinishedGoodsProductionResponseModel>.Success(data, "ထုတ်ကုန် စာရင်း ပြင်ဆင်ပြီးပါပြီ။");
            }
            catch (DbUpdateException)
            {
                await transaction.RollbackAsync();
                return Result<FinishedGoodsProductionResponseModel>.SystemError("ထုတ်ကုန် စာရင်း စတော့ ပြင်ဆင်မှု မအောင်မြင်ပါ။");
            }
            catch (Exception)
            {
                await transaction.RollbackAsync();
                throw;
            }
        }

        private async Task ApplyProductStockDeltaAsync(int oldProductId, int newProductId, decimal oldNetGoodQty, decimal newNetGoodQty, decimal oldDamagedQty, decimal newDamagedQty, DateTime now, int? modifiedBy)
        {
            // Same product: the old figures are swapped for the new ones on one row, so a change
            // from 95 net and 5 damaged to 90 net and 10 damaged moves CurrentBalance and
            // TotalProduced by -5 and TotalDamaged by +5.
            if (oldProductId == newProductId)
            {
                var stockBalance = await GetOrCreateProductStockBalanceAsync(newProductId, now, modifiedBy);
                stockBalance.CurrentBalance = stockBalance.CurrentBalance - oldNetGoodQty + newNetGoodQty;
                stockBalance.TotalProduced = stockBalance.TotalProduced - oldNetGoodQty + newNetGoodQty;
                stockBalance.TotalDamaged = stockBalance.TotalDamaged - oldDamagedQty + newDamagedQty;
                stockBalance.ModifiedDate = now;
                stockBalance.ModifiedBy = modifiedBy;
                return;
            }

            // Different product: the old product's row loses all of the old figures and the new
            // product's row gains all of the new ones, so 95 net and 5 damaged move entirely from
            // one product to the other.
            var oldStockBalance = await GetOrCreateProductStockBalanceAsync(oldProductId, now, modifiedBy);
            oldStockBalance.CurrentBalance -= oldNetGoodQty;
            oldStockBalance.TotalProduced -= oldNetGoodQty;
            oldStockBalance.TotalDamaged -= oldDamagedQty;
            oldStockBalance.ModifiedDate = now;
            oldStockBalance.ModifiedBy = modifiedBy;

            var newStockBalance = await GetOrCreateProductStockBalanceAsync(newProductId, now, modifiedBy);
            newStockBalance.CurrentBalance += newNetGoodQty;
            newStockBalance.TotalProduced += newNetGoodQty;
            newStockBalance.TotalDamaged += newDamagedQty;
            newStockBalance.ModifiedDate = now;
            newStockBalance.ModifiedBy = modifiedBy;
        }

        /// <summary>
        /// Returns the tracked non-deleted balance for the product, or a zeroed row that is only
        /// added to the context; the caller's SaveChangesAsync persists it. Each branch of
        /// ApplyProductStockDeltaAsync calls this at most once per product id.
        /// </summary>
        private async Task<ProductStockBalance> GetOrCreateProductStockBalanceAsync(int productId, DateTime now, int? userId)
        {
            var stockBalance = await _context.ProductStockBalances
                .AsTracking()
                .FirstOrDefaultAsync(x => x.ProductId == productId && !x.DelFg);

            if (stockBalance != null)
            {
                return stockBalance;
            }

            stockBalance = new ProductStockBalance
            {
                ProductId = productId,
                CurrentBalance = 0,
                TotalProduced = 0,
                TotalSold = 0,
                TotalDamaged = 0,
                CreatedDate = now,
                CreatedBy = userId,
                DelFg = false
            };

            await _context.ProductStockBalances.AddAsync(stockBalance);
            return stockBalance;
        }

        /// <summary>
        /// Returns the first failing message in the order written, or null when the request is
        /// valid; field checks run before any database lookup.
        /// </summary>
        private async Task<string?> ValidateRequestAsync(FinishedGoodsProductionRequestModel request)
        {
            if (request.ProductId <= 0)
            {
                return "ထုတ်ကုန် ရွေးချယ်ရန် လိုအပ်ပါသည်။";
            }

            if (request.ProducedQty <= 0)
            {
                return "ထုတ်လုပ် ပမာဏ သည် ၀ ထက် ကြီးရပါမည်။";
            }

            if (request.DamagedQty < 0)
            {
                return "ပျက်စီး ပမာဏ သည် ၀ ထက် ငယ်၍ မရပါ။";
            }

            // Damage equal to production is allowed and gives a net good quantity of 0.
            if (request.DamagedQty > request.ProducedQty)
            {
                return "ပျက်စီး ပမာဏ သည် ထုတ်လုပ် ပမာဏထက် မများရပါ။";
            }

            // The create and update paths substitute today's date for a default ProductionDate,
            // but this check rejects such requests before they reach that point.
            if (request.ProductionDate == default)
            {
                return "ထုတ်လုပ်သည့်ရက် ထည့်သွင်းရန် လိုအပ်ပါသည်။";
            }

            var productExists = await _context.PurifiedWaterProducts
                .AnyAsync(x => x.Id == request.ProductId && !x.DelFg);

            if (!productExists)
            {
                return "ထုတ်ကုန် မတွေ့ပါ။";
            }

            if (request.InspectorStaffId.HasValue)
            {
                var staffExists = await _context.Staff
                    .AnyAsync(x => x.Id == request.InspectorStaffId.Value && !x.DelFg);

                if (!staffExists)
                {
                    return "စစ်ဆေးသူ ဝန်ထမ်း မတွေ့ပါ။";
                }
            }

            // A row counts as entered if any of material, withdrawal or quantity is filled, and
            // such a row then needs both a material and a positive quantity; fully blank rows are
            // skipped here and dropped by the filters in create and update.
            foreach (var item in request.RmConsumptions.Where(x => x.RawMaterialId > 0 || x.RmWithdrawalId.HasValue || x.UsedQty > 0))
            {
                if (item.RawMaterialId <= 0)
                {
                    return "ကုန်ကြမ်း သုံးစွဲမှုတွင် ကုန်ကြမ်း ရွေးချယ်ရန် လိုအပ်ပါသည်။";
                }

                if (item.UsedQty <= 0)
                {
                    return "ကုန်ကြမ်း သုံးစွဲ ပမာဏ သည် ၀ ထက် ကြီးရပါမည်။";
                }

                // Runs one existence query per entered row, and the loop stops at the first row
                // that fails.
                var rawMaterialExists = await _context.RawMaterials
                    .AnyAsync(x => x.Id == item.RawMaterialId && !x.DelFg);

                if (!rawMaterialExists)
                {
                    return "ကုန်ကြမ်း မတွေ့ပါ။";
                }
            }

            return null;
        }
    }
}
