/*
 * Builds an unexecuted, untracked query of raw-material stock balances with the material's names
 * and minimum level, in ascending Id order. It also derives a three-way stock status from the
 * current balance and that minimum, which the query computes itself.
 */
using Microsoft.EntityFrameworkCore;

namespace Domain.Features.InventoryFeatures.RmStockBalanceFeatures;

public partial class RmStockBalanceService
{
    /// <summary>
    /// Raw-material balances with code, name, category, unit and minimum level. Status is
    /// OutOfStock at or below zero, Low at or below the minimum level, otherwise Plenty.
    /// </summary>
    private IQueryable<RmStockBalanceResponseModel> GetQuery(bool includeDeleted = false)
    {
        // Left joins keep a balance whose raw material is gone. Category and unit come through the
        // raw material, so they are lost with it.
        return from b in _context.RmStockBalances.AsNoTracking()
               where includeDeleted || !b.DelFg
               join rm in _context.RawMaterials on b.RawMaterialId equals rm.Id into rmj
               from rm in rmj.DefaultIfEmpty()
               join c in _context.Categories on rm.CategoryId equals (int?)c.Id into cj
               from c in cj.DefaultIfEmpty()
               join u in _context.ProductUnits on rm.UnitId equals (int?)u.Id into uj
               from u in uj.DefaultIfEmpty()
               orderby b.Id
               select new RmStockBalanceResponseModel
               {
                   // A null balance counts as 0, and a missing raw material gives a minimum of 0.
                   // For example, balance null gives OutOfStock, balance 5 with minimum 10 gives
                   // Low, balance 10 with minimum 10 gives Low because the test is inclusive, and
                   // balance 11 gives Plenty.
                   Id = b.Id,
                   RawMaterialId = b.RawMaterialId,
                   RmCode = rm != null ? rm.RmCode : string.Empty,
                   RmName = rm != null ? rm.Name : string.Empty,
                   CategoryName = c != null ? c.Name : null,
                   UnitName = u != null ? u.UnitName : null,
                   CurrentBalance = b.CurrentBalance ?? 0m,
                   TotalReceived = b.TotalReceived,
                   TotalWithdrawn = b.TotalWithdrawn,
                   TotalDamaged = b.TotalDamaged,
                   TotalReplaced = b.TotalReplaced,
                   PendingReplacementQty = b.PendingReplacementQty,
                   MinStockLevel = rm != null ? rm.MinStockLevel : 0m,
                   Status = (b.CurrentBalance ?? 0m) <= 0m
                       ? RmStockStatus.OutOfStock
                       : (b.CurrentBalance ?? 0m) <= (rm != null ? rm.MinStockLevel : 0m)
                           ? RmStockStatus.Low
                           : RmStockStatus.Plenty,
                   Remark = rm != null ? rm.Remark : null
               };
    }
}
