/*
 * Contract for the raw-material stock ledger: posting and removing movements, recalculating one
 * material, rebuilding all materials, and reading ledger rows.
 */
using Shared;

namespace Domain.Features.InventoryFeatures.RmStockBalanceFeatures;

public interface IRmStockLedgerService
{
    Task<Result<decimal>> PostMovementAsync(int rawMaterialId, string movementType, string sourceTable, int sourceId, decimal qtyChange, DateOnly movementDate, int? createdBy = null, string? remark = null);
    /// <summary>
    /// Identifies a movement by the same type, source table and source id that were passed to
    /// PostMovementAsync.
    /// </summary>
    Task RemoveMovementAsync(string movementType, string sourceTable, int sourceId);
    Task RecalculateAsync(int rawMaterialId);
    /// <summary>
    /// Returns an int inside a Result.
    /// </summary>
    Task<Result<int>> RebuildAllAsync();
    Task<Result<List<RmStockLedgerResponseModel>>> GetLedgerAsync(RmStockLedgerRequestModel request);
}
