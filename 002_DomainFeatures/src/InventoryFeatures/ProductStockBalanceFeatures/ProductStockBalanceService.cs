/*
 * Lists product stock balances, either whole or as a searched, sorted page, and records manual
 * damage that draws stock down. Both lists use GetQuery; the full list passes false for the flag
 * that paging takes from IncludeDeleted. Damage recording runs inside one database transaction. It
 * validates the request, confirms that the product exists, and checks the quantity against the
 * balance. It then adds a ProductManualDamage row and adjusts the balance row, saving and
 * committing both together. On any exception it rolls back.
 */
using Database.AppDbContextModels;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;

namespace Domain.Features.InventoryFeatures.ProductStockBalanceFeatures
{
    public partial class ProductStockBalanceService : IProductStockBalanceService
    {
        private readonly AppDbContext _context;
        private readonly IBaseService _baseService;

        public ProductStockBalanceService(AppDbContext context, IBaseService baseService)
        {
            _context = context;
            _baseService = baseService;
        }

        /// <summary>
        /// Has no search, sort or paging, and never includes deleted rows.
        /// </summary>
        public async Task<Result<List<ProductStockBalanceResponseModel>>> GetAllProductStockBalancesAsync()
        {
            try
            {
                var data = await GetQuery(false).ToListAsync();
                return Result<List<ProductStockBalanceResponseModel>>.Success(data, "Success");
            }
            catch (Exception) { throw; }
        }

        public async Task<Result<PagingResponse<ProductStockBalanceResponseModel>>> GetPagination(ProductStockBalanceListRequestModel request)
        {
            try
            {
                // Filtering runs before sorting, and sorting runs before paging, so ToPageResponse
                // slices rows that are already searched and ordered.
                var query = GetQuery(request.IncludeDeleted);
                var searchableColumns = GetSearchableColumns();
                query = query.Search(request.PageSetting, searchableColumns);
                query = query.Sort(request.PageSetting);
                return query.ToPageResponse(request.PageSetting);
            }
            catch (Exception) { throw; }
        }

        public async Task<Result<ProductManualDamageResponseModel>> RecordManualDamageAsync(ProductManualDamageRequestModel request)
        {
            // Every validation return happens before SaveChangesAsync, so leaving early writes
            // nothing, and the using block disposes the uncommitted transaction.
            using (var transaction = await _context.Database.BeginTransactionAsync())
            {
                try
                {
                    // ၁။ Basic Validation Check
                    if (request.ProductId <= 0)
                        return Result<ProductManualDamageResponseModel>.ValidationError("ထုတ်ကုန် ရွေးချယ်ရန် လိုအပ်ပါသည်။");
                    if (request.DamagedQty <= 0)
                        return Result<ProductManualDamageResponseModel>.ValidationError("အပျက်အစီး ပမာဏ သည် ၀ ထက် ကြီးရပါမည်။");

                    // ၂။ Product ရှိ/မရှိ နှင့် ဖျက်ဆီးခြင်း အခြေအနေ အသေးစိတ် စစ်ဆေးခြင်း
                    var product = await _context.PurifiedWaterProducts
                        .FirstOrDefaultAsync(x => x.Id == request.ProductId && !x.DelFg);
                    
                    // Soft-deleted products (DelFg true) are treated as missing.
                    if (product == null)
                        return Result<ProductManualDamageResponseModel>.NotFoundError("{0} is not found.".Format("Product"));

                    // ၃။ လက်ရှိ Stock Balance ကို ရှာဖွေစစ်ဆေးခြင်း
                    var stockBalance = await _context.ProductStockBalances
                        .AsTracking()
                        .FirstOrDefaultAsync(x => x.ProductId == request.ProductId && !x.DelFg);
                    // A missing balance row counts as zero stock. With no row, a DamagedQty of 2
                    // compares as 2 > 0 and is rejected below.
                    var currentStockQty = stockBalance?.CurrentBalance ?? 0;
                    
                    // Damage equal to the balance is allowed: a balance of 10 with a damage of 10
                    // leaves 0.
                    if (request.DamagedQty > currentStockQty)
                        return Result<ProductManualDamageResponseModel>.ValidationError("အပျက်အစီး ပမာဏသည် လက်ကျန် ပမာဏထက် ပိုများနေပါသည်");

                    // One timestamp feeds CreatedDate, the DamageDate fallback and ModifiedDate,
                    // so all three agree.
                    var nowTime = _baseService.CurrentMyanmarDateTime;

                    // ၄။ ProductManualDamage Entity Model ကို Insert လုပ်ခြင်း
                    var damageModel = request.Adapt<ProductManualDamage>();
                    // Forcing 0 stops the Id mapped from the request from becoming the new row's
                    // key.
                    damageModel.Id = 0;
                    damageModel.CreatedDate = nowTime;
                    damageModel.DelFg = false;
                    
                    if (damageModel.DamageDate == default(DateOnly))
                    {
                        damageModel.DamageDate = DateOnly.FromDateTime(nowTime);
                    }

                    // AddAsync only queues the insert. It reaches the database with the balance
                    // change in the single SaveChangesAsync call.
                    await _context.ProductManualDamages.AddAsync(damageModel);

                    // ၅။ Product Stock Balance ပမာဏနှုတ်ခြင်းနှင့် ပျက်စီးမှုစာရင်း ပေါင်းထည့်ခြင်း
                    stockBalance!.CurrentBalance -= request.DamagedQty;
                    stockBalance.TotalDamaged += request.DamagedQty;
                    stockBalance.ModifiedDate = nowTime;
                    // A CreatedBy of 0 is stored as a null ModifiedBy.
                    stockBalance.ModifiedBy = request.CreatedBy != 0 ? request.CreatedBy : null;

                    await _context.SaveChangesAsync();
                    // The commit follows the save, so the damage row and the balance change become
                    // visible together or not at all.
                    await transaction.CommitAsync();

                    // No response model is built here; only a message is passed back.
                    return Result<ProductManualDamageResponseModel>.Success("{0} is created successfully.".Format("Product Damage"));
                }
                catch (Exception) { await transaction.RollbackAsync(); throw; }
            }
        }

        #region Private Method
        /// <summary>
        /// These four names match properties of ProductStockBalanceResponseModel and go to Search
        /// along with the page settings.
        /// </summary>
        private List<string> GetSearchableColumns() => new List<string> { "ProductCode", "ProductName", "CategoryName", "UnitName" };
        #endregion
    }
}
