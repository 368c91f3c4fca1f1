/*
 * Builds an unexecuted, untracked query of raw-material adjustments, newest Id first. It follows
 * the chain adjustment, purchase receipt, purchase item, purchase order, supplier. The raw
 * material, with its category and unit, is taken from the purchase item rather than from the
 * adjustment.
 */
using Microsoft.EntityFrameworkCore;

namespace Domain.Features.InventoryFeatures.RmAdjustmentFeatures;

public partial class RmAdjustmentService
{
    /// <summary>
    /// Adjustments with their receipt, purchase order, supplier, raw material, category and unit;
    /// soft-deleted adjustments only when includeDeleted.
    /// </summary>
    private IQueryable<RmAdjustmentResponseModel> GetQuery(bool includeDeleted)
    {
        // Every join is a left join on the previous link. A missing receipt therefore nulls the
        // item, order, supplier, raw material, category and unit in turn, yet the adjustment row
        // is still returned.
        return from a in _context.RmAdjustments.AsNoTracking()
               where includeDeleted || !a.DelFg
               join r in _context.RmPurchaseReceipts on a.PurchaseReceiptId equals r.Id into rj
               from r in rj.DefaultIfEmpty()
               join i in _context.RmPurchaseItems on r.PurchaseItemId equals i.Id into ij
               from i in ij.DefaultIfEmpty()
               join p in _context.RmPurchases on i.RmPurchaseId equals p.Id into pj
               from p in pj.DefaultIfEmpty()
               join s in _context.Suppliers on p.SupplierId equals s.Id into sj
               from s in sj.DefaultIfEmpty()
               join rm in _context.RawMaterials on i.RawMaterialId equals rm.Id into rmj
               from rm in rmj.DefaultIfEmpty()
               join c in _context.Categories on rm.CategoryId equals (int?)c.Id into cj
               from c in cj.DefaultIfEmpty()
               join u in _context.ProductUnits on rm.UnitId equals (int?)u.Id into uj
               from u in uj.DefaultIfEmpty()
               orderby a.Id descending
               select new RmAdjustmentResponseModel
               {
                   // When the purchase item is missing, RawMaterialId becomes 0 and code and name
                   // become empty strings. The quantity fields are copied from the adjustment row
                   // as stored, not recomputed from the receipt. A null CreatedBy is reported as
                   // 0.
                   Id = a.Id,
                   AdjustmentNo = a.AdjustmentNo,
                   AdjustmentDate = a.AdjustmentDate,
                   PurchaseReceiptId = a.PurchaseReceiptId,
                   ReceiptDate = r != null ? r.ReceiptDate : null,
                   PurchaseNo = p != null ? p.PurchaseNo : null,
                   RawMaterialId = i != null ? i.RawMaterialId : 0,
                   RawMaterialCode = rm != null ? rm.RmCode : string.Empty,
                   RawMaterialName = rm != null ? rm.Name : string.Empty,
                   CategoryName = c != null ? c.Name : null,
                   UnitName = u != null ? u.UnitName : null,
                   SupplierId = p != null ? p.SupplierId : null,
                   SupplierName = s != null ? s.Name : null,
                   ReceivedQty = a.ReceivedQty,
                   DamagedQty = a.DamagedQty,
                   ActualGoodQty = a.ActualGoodQty,
                   QtyToExchange = a.QtyToExchange,
                   QtyReplaced = a.QtyReplaced,
                   ExpectedReplacementDate = a.ExpectedReplacementDate,
                   Reason = a.Reason,
                   Remark = a.Remark,
                   Status = a.Status,
                   DelFg = a.DelFg,
                   CreatedDate = a.CreatedDate,
                   CreatedBy = a.CreatedBy ?? 0,
                   ModifiedDate = a.ModifiedDate,
                   ModifiedBy = a.ModifiedBy
               };
    }
}
