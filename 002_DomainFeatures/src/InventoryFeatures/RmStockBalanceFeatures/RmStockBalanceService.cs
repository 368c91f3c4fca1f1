/*
 * Serves raw-material stock balance listings and records manual damage. The lists build on
 * GetQuery; the paged form also applies search over fixed columns, sorting and paging from the
 * request's page settings. Recording a damage saves an RmManualDamage row and then posts a
 * matching negative DAMAGE movement through the ledger service. Both writes run in one database
 * transaction, so the damage row is kept only if the ledger posting succeeds.
 */
using Database.AppDbContextModels;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;

namespace Domain.Features.InventoryFeatures.RmStockBalanceFeatures;

public partial class RmStockBalanceService : IRmStockBalanceService
{
    private readonly AppDbContext _context;
    private readonly IBaseService _baseService;
    /// <summary>
    /// Used to post the ledger movement for each recorded damage.
    /// </summary>
    private readonly IRmStockLedgerService _rmStockLedgerService;

    public RmStockBalanceService(
        AppDbContext context,
        IBaseService baseService,
        IRmStockLedgerService rmStockLedgerService)
    {
        _context = context;
        _baseService = baseService;
        _rmStockLedgerService = rmStockLedgerService;
    }

    public async Task<Result<List<RmStockBalanceResponseModel>>> GetAllRmStockBalancesAsync()
    {
        try
        {
            var query = GetQuery();
            var result = await query.ToListAsync();
            return Result<List<RmStockBalanceResponseModel>>.Success(result, "Success");
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<PagingResponse<RmStockBalanceResponseModel>>> GetPagination(RmStockBalanceListRequestModel request)
    {
        try
        {
            // Soft-deleted rows are kept only when the request asks for them.
            var query = GetQuery(request.IncludeDeleted);
            var columns = GetSearchableColumns();

            // Search filters on the listed columns using the page setting; Sort then orders the
            // rows before ToPageResponse pages them.
            query = query.Search(request.PageSetting, columns);
            query = query.Sort(request.PageSetting);

            return query.ToPageResponse(request.PageSetting);
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Result<RmManualDamageResponseModel>> RecordManualDamageAsync(RmManualDamageRequestModel request)
    {
        // The transaction spans the damage insert and the ledger posting. The early validation
        // returns leave it uncommitted, so it is rolled back when the using block disposes it.
        using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {
            if (request.RawMaterialId <= 0)
            {
                return Result<RmManualDamageResponseModel>.ValidationError("ကုန်ကြမ်း ရွေးချယ်ရန် လိုအပ်ပါသည်။");
            }

            if (request.DamagedQty <= 0)
            {
                return Result<RmManualDamageResponseModel>.ValidationError("အပျက်အစီး ပမာဏ သည် ၀ ထက် ကြီးရပါမည်။");
            }

            // Only a raw material that is not soft-deleted can receive damage.
            var rawMaterial = await _context.RawMaterials
                .FirstOrDefaultAsync(x => x.Id == request.RawMaterialId && !x.DelFg);
            if (rawMaterial is null)
            {
                return Result<RmManualDamageResponseModel>.NotFoundError("{0} is not found.".Format("Raw Material"));
            }

            var entity = request.Adapt<RmManualDamage>();
            // Zeroed so the database assigns a new key even if the caller sent an id.
            entity.Id = 0;
            entity.CreatedDate = _baseService.CurrentMyanmarDateTime;
            entity.DelFg = false;
            // An unset DateOnly (its default value) is replaced with today's date from the Myanmar
            // clock.
            if (entity.DamageDate == default)
            {
                entity.DamageDate = DateOnly.FromDateTime(_baseService.CurrentMyanmarDateTime);
            }

            await _context.RmManualDamages.AddAsync(entity);
            // Saved before posting so that entity.Id holds the generated key, which the ledger
            // uses as the source id.
            await _context.SaveChangesAsync();

            // The quantity is negated: damaging 2.5 units posts a change of -2.5 against source
            // table rm_manual_damage with this row's id.
            var balanceResult = await _rmStockLedgerService.PostMovementAsync(
                entity.RawMaterialId,
                "DAMAGE",
                "rm_manual_damage",
                entity.Id,
                -entity.DamagedQty,
                entity.DamageDate,
                entity.CreatedBy,
                entity.Reason);

            // A failed posting also undoes the damage insert, and the ledger's message is returned
            // as a validation error.
            if (!balanceResult.IsSuccess)
            {
                await transaction.RollbackAsync();
                return Result<RmManualDamageResponseModel>.ValidationError(balanceResult.Message);
            }

            await transaction.CommitAsync();
            return Result<RmManualDamageResponseModel>.Success("{0} is created successfully.".Format("Raw Material Damage"));
        }
        catch (Exception)
        {
            // Any exception also rolls back both writes before it is rethrown.
            await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>
    /// These names match properties of RmStockBalanceResponseModel, which the paged search filters
    /// on.
    /// </summary>
    private List<string> GetSearchableColumns()
    {
        return new List<string>
        {
            "RmCode",
            "RmName",
            "CategoryName",
            "UnitName"
        };
    }
}
