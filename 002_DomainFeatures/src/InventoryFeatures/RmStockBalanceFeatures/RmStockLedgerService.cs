/*
 * Keeps a per-material raw material stock ledger and its summary balance row in step with purchase
 * receipts, withdrawals, manual damages, adjustment damages and supplier replacements. Each
 * movement is keyed by movement type, source table and source id, so posting again for the same
 * source updates that row instead of adding one. After any ledger change, RebuildAsync replays the
 * material's rows in date-then-id order to rewrite running balances and the totals in
 * RmStockBalance. RebuildAllAsync discards the whole ledger inside a transaction, regenerates rows
 * from the source tables through the Build*MovementsAsync queries, then rebuilds every material's
 * balance.
 */
using Database.AppDbContextModels;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Shared.Base;
using Shared.Extensions;

namespace Domain.Features.InventoryFeatures.RmStockBalanceFeatures;

public class RmStockLedgerService : IRmStockLedgerService
{
    /// <summary>
    /// Returned by PostMovementAsync when replaying the ledger ends below zero.
    /// </summary>
    private const string NegativeBalanceMessage = "လက်ကျန် စတော့ ပမာဏ မလုံလောက်ပါ။";

    private readonly AppDbContext _context;
    private readonly IBaseService _baseService;

    public RmStockLedgerService(AppDbContext context, IBaseService baseService)
    {
        _context = context;
        _baseService = baseService;
    }

    /// <summary>
    /// Upserts the movement for one source record and returns the material's resulting balance. A
    /// second call for the same type, table and id overwrites material, quantity, date and remark
    /// but keeps the first CreatedDate and CreatedBy. The negative-balance check runs only after
    /// the row and the rebuilt balances have been saved.
    /// </summary>
    public async Task<Shared.Result<decimal>> PostMovementAsync(
        int rawMaterialId,
        string movementType,
        string sourceTable,
        int sourceId,
        decimal qtyChange,
        DateOnly movementDate,
        int? createdBy = null,
        string? remark = null)
    {
        if (rawMaterialId <= 0)
        {
            return Shared.Result<decimal>.ValidationError("ကုန်ကြမ်း ရွေးချယ်ရန် လိုအပ်ပါသည်။");
        }

        if (sourceId <= 0)
        {
            return Shared.Result<decimal>.ValidationError("Stock movement source id is required.");
        }

        var now = _baseService.CurrentMyanmarDateTime;
        // The type, table and id triple identifies a movement; if several rows match, the first
        // one returned is updated.
        var existing = await _context.RmStockLedgers
            .AsTracking()
            .FirstOrDefaultAsync(x =>
                x.MovementType == movementType &&
                x.SourceTable == sourceTable &&
                x.SourceId == sourceId);

        // Set only when an existing row is being moved to another material. Example: receipt 7
        // first posted for material 3 and now posted for material 5 gives 3 here, so material 3 is
        // rebuilt without it.
        int? previousRawMaterialId = existing == null || existing.RawMaterialId == rawMaterialId
            ? null
            : existing.RawMaterialId;

        if (existing == null)
        {
            existing = new RmStockLedger
            {
                RawMaterialId = rawMaterialId,
                MovementType = movementType,
                SourceTable = sourceTable,
                SourceId = sourceId,
                QtyChange = qtyChange,
                MovementDate = movementDate,
                Remark = remark,
                CreatedDate = now,
                CreatedBy = createdBy
            };

            await _context.RmStockLedgers.AddAsync(existing);
        }
        else
        {
            existing.RawMaterialId = rawMaterialId;
            existing.QtyChange = qtyChange;
            existing.MovementDate = movementDate;
            existing.Remark = remark;
        }

        // Saved before rebuilding because RebuildAsync filters in the database, which would miss
        // an added row or a changed material id that is still unsaved.
        await _context.SaveChangesAsync();

        if (previousRawMaterialId.HasValue)
        {
            await RebuildAsync(previousRawMaterialId.Value);
        }

        // A balance of exactly zero passes; only values below zero return the validation error.
        var balance = await RebuildAsync(rawMaterialId);
        if (balance < 0)
        {
            return Shared.Result<decimal>.ValidationError(NegativeBalanceMessage);
        }

        return Shared.Result<decimal>.Success(balance);
    }

    /// <summary>
    /// Deletes the movement for one source record and rebuilds that material's balances; does
    /// nothing when no row matches.
    /// </summary>
    public async Task RemoveMovementAsync(string movementType, string sourceTable, int sourceId)
    {
        var existing = await _context.RmStockLedgers
            .AsTracking()
            .FirstOrDefaultAsync(x =>
                x.MovementType == movementType &&
                x.SourceTable == sourceTable &&
                x.SourceId == sourceId);

        if (existing == null)
        {
            return;
        }

        var rawMaterialId = existing.RawMaterialId;

        _context.RmStockLedgers.Remove(existing);
        await _context.SaveChangesAsync();

        await RebuildAsync(rawMaterialId);
    }

    /// <summary>
    /// Public entry point that reruns RebuildAsync for one material and drops its returned balance.
    /// </summary>
    public Task RecalculateAsync(int rawMaterialId)
    {
        return RebuildAsync(rawMaterialId);
    }

    /// <summary>
    /// Returns the number of regenerated ledger rows. Any exception rolls back the deletion,
    /// regeneration and balance updates together and is rethrown.
    /// </summary>
    public async Task<Shared.Result<int>> RebuildAllAsync()
    {
        using var transaction = await _context.Database.BeginTransactionAsync();
        try
        {
            var now = _baseService.CurrentMyanmarDateTime;
            var existingLedger = await _context.RmStockLedgers
                .AsTracking()
                .ToListAsync();

            // Old rows are deleted and saved first so the regenerated rows replace them rather
            // than sit beside them.
            _context.RmStockLedgers.RemoveRange(existingLedger);
            await _context.SaveChangesAsync();

            var movements = new List<RmStockLedger>();

            movements.AddRange(await BuildReceiptMovementsAsync(now));
            movements.AddRange(await BuildWithdrawalMovementsAsync(now));
            movements.AddRange(await BuildManualDamageMovementsAsync(now));
            movements.AddRange(await BuildAdjustmentMovementsAsync(now));
            movements.AddRange(await BuildReplacementMovementsAsync(now));

            await _context.RmStockLedgers.AddRangeAsync(movements);
            await _context.SaveChangesAsync();

            // Every material id is rebuilt, including ones with no ledger rows, which get a
            // balance row with zero totals.
            var rawMaterialIds = await _context.RawMaterials
                .Select(x => x.Id)
                .ToListAsync();

            foreach (var rawMaterialId in rawMaterialIds)
            {
                await RebuildAsync(rawMaterialId);
            }

            await transaction.CommitAsync();

            return Shared.Result<int>.Success(movements.Count, "{0} is updated successfully.".Format("Raw Material Stock Balance"));
        }
        catch (Exception)
        {
            await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>
    /// Returns one material's ledger rows, optionally narrowed by movement type and an inclusive
    /// date range; no ordering is applied, and a missing BalanceAfter is reported as 0.
    /// </summary>
    public async Task<Shared.Result<List<RmStockLedgerResponseModel>>> GetLedgerAsync(RmStockLedgerRequestModel request)
    {
        // A left join keeps ledger rows whose material is soft-deleted. Their RmCode and RmName
        // come back empty.
        var query = _context.RmStockLedgers
            .AsNoTracking()
            .Where(x => x.RawMaterialId == request.RawMaterialId)
                .GroupJoin(
                    _context.RawMaterials.Where(x => !x.DelFg),
                        ledger => ledger.RawMaterialId,
                        material => material.Id,
                    (ledger, materials) => new { ledger, materials })
                .SelectMany(x => x.materials.DefaultIfEmpty(), (x, material) => new { x.ledger, material });

        // Each filter is added only when its request value is present; a null type keeps every
        // type.
        if (request.MovementType != null)
        {
            query = query.Where(x => x.ledger.MovementType == request.MovementType);
        }

        if (request.FromDate.HasValue)
        {
            query = query.Where(x => x.ledger.MovementDate >= request.FromDate.Value);
        }

        if (request.ToDate.HasValue)
        {
            query = query.Where(x => x.ledger.MovementDate <= request.ToDate.Value);
        }

        var queryData = await query.ToListAsync();
        var rows = queryData.Select(x => new RmStockLedgerResponseModel
        {
            Id = x.ledger.Id,
            RawMaterialId = x.ledger.RawMaterialId,
            RmCode = x.material?.RmCode ?? string.Empty,
            RmName = x.material?.Name ?? string.Empty,
            MovementType = x.ledger.MovementType,
            SourceTable = x.ledger.SourceTable,
            SourceId = x.ledger.SourceId,
            QtyChange = x.ledger.QtyChange,
            BalanceAfter = x.ledger.BalanceAfter ?? 0,
            MovementDate = x.ledger.MovementDate,
            Remark = x.ledger.Remark,
            CreatedDate = x.ledger.CreatedDate
        }).ToList();

        return Shared.Result<List<RmStockLedgerResponseModel>>.Success(rows);
    }

    /// <summary>
    /// Replays one material's rows oldest first, ties broken by id, writing each row's
    /// BalanceAfter, then refreshes the balance totals and saves. Example: +100 receipt, -30
    /// withdrawal and -5 manual damage give BalanceAfter 100, 70, 65; CurrentBalance 65,
    /// TotalReceived 100, TotalWithdrawn 30, TotalDamaged 5. Returns the final running total, or 0
    /// when there are no rows.
    /// </summary>
    private async Task<decimal> RebuildAsync(int rawMaterialId)
    {
        var ledgerRows = await _context.RmStockLedgers
            .AsTracking()
            .Where(x => x.RawMaterialId == rawMaterialId)
            .OrderBy(x => x.MovementDate)
            .ThenBy(x => x.Id)
            .ToListAsync();

        var running = 0m;
        foreach (var item in ledgerRows)
        {
            running += item.QtyChange;
            item.BalanceAfter = running;
        }

        var balance = await GetOrCreateBalanceAsync(rawMaterialId);
        balance.CurrentBalance = running;
        balance.TotalReceived = ledgerRows.Where(x => x.MovementType == "RECEIPT").Sum(x => x.QtyChange);
        // Withdrawal and damage quantities are stored negative, so their sums are negated to
        // report positive totals.
        balance.TotalWithdrawn = -ledgerRows.Where(x => x.MovementType == "WITHDRAWAL").Sum(x => x.QtyChange);
        // Only manual damages count here; adjustment damages lower the running balance but stay
        // out of TotalDamaged.
        balance.TotalDamaged = -ledgerRows.Where(x => x.MovementType == "DAMAGE" && x.SourceTable == "rm_manual_damage").Sum(x => x.QtyChange);
        balance.TotalReplaced = ledgerRows.Where(x => x.MovementType == "REPLACEMENT").Sum(x => x.QtyChange);
        balance.PendingReplacementQty = await ComputePendingReplacementAsync(rawMaterialId);

        await _context.SaveChangesAsync();
        return running;
    }

    /// <summary>
    /// Finds the non-deleted balance row for a material or adds a new one; a new row is persisted
    /// only by the caller's later SaveChangesAsync. Soft-deleted balance rows are ignored, so a
    /// fresh one is created beside them.
    /// </summary>
    private async Task<RmStockBalance> GetOrCreateBalanceAsync(int rawMaterialId)
    {
        var balance = await _context.RmStockBalances
            .AsTracking()
            .FirstOrDefaultAsync(x => x.RawMaterialId == rawMaterialId && !x.DelFg);

        if (balance != null)
        {
            return balance;
        }

        balance = new RmStockBalance
        {
            RawMaterialId = rawMaterialId,
            CreatedDate = _baseService.CurrentMyanmarDateTime,
            DelFg = false
        };

        await _context.RmStockBalances.AddAsync(balance);
        return balance;
    }

    /// <summary>
    /// Quantity sent to the supplier for exchange minus quantity already replaced, over non-deleted
    /// adjustments of this material. Example: exchanges totalling 10 and replacements totalling 4
    /// give 6. The nullable casts turn empty sums into 0, and deleted flags on receipts and
    /// purchase items are not checked here.
    /// </summary>
    private async Task<decimal> ComputePendingReplacementAsync(int rawMaterialId)
    {
        // Live adjustments of this material, reached through receipt and purchase item.
        var adjustments = _context.RmAdjustments
            .Where(a => !a.DelFg)
            .Join(_context.RmPurchaseReceipts, a => a.PurchaseReceiptId, r => r.Id, (a, r) => new { a, r })
            .Join(_context.RmPurchaseItems, h => h.r.PurchaseItemId, i => i.Id, (h, i) => new { h.a, i.RawMaterialId })
            .Where(x => x.RawMaterialId == rawMaterialId);

        var sentToSupplier = await adjustments
            .SumAsync(x => (decimal?)x.a.QtyToExchange) ?? 0m;

        var receivedFromSupplier = await adjustments
            .SumAsync(x => (decimal?)x.a.QtyReplaced) ?? 0m;

        return sentToSupplier - receivedFromSupplier;
    }

    /// <summary>
    /// One positive RECEIPT row per non-deleted receipt whose purchase item is also not deleted,
    /// dated by the receipt date and tied to the item's material.
    /// </summary>
    private async Task<List<RmStockLedger>> BuildReceiptMovementsAsync(DateTime now)
    {
        return await _context.RmPurchaseReceipts
            .Where(x => !x.DelFg)
            .Join(
                _context.RmPurchaseItems.Where(x => !x.DelFg),
                r => r.PurchaseItemId,
                i => i.Id,
                (r, i) => new RmStockLedger
                {
                    RawMaterialId = i.RawMaterialId,
                    MovementType = "RECEIPT",
                    SourceTable = "rm_purchase_receipt",
                    SourceId = r.Id,
                    QtyChange = r.ReceivedQty,
                    MovementDate = r.ReceiptDate,
                    Remark = r.Remark,
                    CreatedDate = now,
                    CreatedBy = r.CreatedBy
                })
            .ToListAsync();
    }

    /// <summary>
    /// One WITHDRAWAL row per non-deleted withdrawal, with the issued quantity made negative.
    /// </summary>
    private async Task<List<RmStockLedger>> BuildWithdrawalMovementsAsync(DateTime now)
    {
        return await _context.RmWithdrawals
            .Where(x => !x.DelFg)
            .Select(x => new RmStockLedger
            {
                RawMaterialId = x.RawMaterialId,
                MovementType = "WITHDRAWAL",
                SourceTable = "rm_withdrawal",
                SourceId = x.Id,
                QtyChange = -x.IssuedQty,
                MovementDate = x.WithdrawalDate,
                Remark = x.Remark,
                CreatedDate = now,
                CreatedBy = x.CreatedBy
            })
            .ToListAsync();
    }

    /// <summary>
    /// Manual damages become negative DAMAGE rows; their rm_manual_damage source table is what
    /// RebuildAsync uses to count them in TotalDamaged.
    /// </summary>
    private async Task<List<RmStockLedger>> BuildManualDamageMovementsAsync(DateTime now)
    {
        return await _context.RmManualDamages
            .Where(x => !x.DelFg)
            .Select(x => new RmStockLedger
            {
                RawMaterialId = x.RawMaterialId,
                MovementType = "DAMAGE",
                SourceTable = "rm_manual_damage",
                SourceId = x.Id,
                QtyChange = -x.DamagedQty,
                MovementDate = x.DamageDate,
                Remark = x.Remark,
                CreatedDate = now,
                CreatedBy = x.CreatedBy
            })
            .ToListAsync();
    }

    /// <summary>
    /// Adjustments with a positive damaged quantity become negative DAMAGE rows under the
    /// rm_adjustment source, so they reduce stock without entering TotalDamaged. The adjustment,
    /// its receipt and its purchase item must all be non-deleted.
    /// </summary>
    private async Task<List<RmStockLedger>> BuildAdjustmentMovementsAsync(DateTime now)
    {
        return await _context.RmAdjustments
            .Where(x => !x.DelFg && x.DamagedQty > 0)
            .Join(
                _context.RmPurchaseReceipts.Where(x => !x.DelFg),
                a => a.PurchaseReceiptId,
                r => r.Id,
                (a, r) => new { a, r })
            .Join(
                _context.RmPurchaseItems.Where(x => !x.DelFg),
                h => h.r.PurchaseItemId,
                i => i.Id,
                (h, i) => new RmStockLedger
                {
                    RawMaterialId = i.RawMaterialId,
                    MovementType = "DAMAGE",
                    SourceTable = "rm_adjustment",
                    SourceId = h.a.Id,
                    QtyChange = -h.a.DamagedQty,
                    MovementDate = h.a.AdjustmentDate,
                    Remark = h.a.Reason,
                    CreatedDate = now,
                    CreatedBy = h.a.CreatedBy
                })
            .ToListAsync();
    }

    /// <summary>
    /// Each non-deleted replacement becomes a positive REPLACEMENT row for the material reached
    /// through its adjustment, receipt and purchase item; only the replacement's own deleted flag
    /// is checked.
    /// </summary>
    private async Task<List<RmStockLedger>> BuildReplacementMovementsAsync(DateTime now)
    {
        return await _context.RmAdjustmentReplacements
            .Where(x => !x.DelFg)
            .Join(
                _context.RmAdjustments,
                x => x.RmAdjustmentId,
                a => a.Id,
                (x, a) => new { x, a })
            .Join(
                _context.RmPurchaseReceipts,
                h => h.a.PurchaseReceiptId,
                r => r.Id,
                (h, r) => new { h.x, r })
            .Join(
                _context.RmPurchaseItems,
                h => h.r.PurchaseItemId,
                i => i.Id,
                (h, i) => new RmStockLedger
                {
                    RawMaterialId = i.RawMaterialId,
                    MovementType = "REPLACEMENT",
                    SourceTable = "rm_adjustment_replacement",
                    SourceId = h.x.Id,
                    QtyChange = h.x.ReplacedQty,
                    MovementDate = h.x.ReplacementDate,
                    Remark = h.x.Remark,
                    CreatedDate = now,
                    CreatedBy = h.x.CreatedBy
                })
            .ToListAsync();
    }
}
