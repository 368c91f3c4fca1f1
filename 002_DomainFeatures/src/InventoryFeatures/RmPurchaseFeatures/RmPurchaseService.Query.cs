/*
 * Supplies two unexecuted, untracked queries for raw-material purchases: one for order headers and
 * one for order lines. Callers filter the lines by RmPurchaseId to attach them to headers. Neither
 * query is run here, so filters and paging added by callers are translated into SQL.
 */
using Microsoft.EntityFrameworkCore;

namespace Domain.Features.InventoryFeatures.RmPurchaseFeatures;

public partial class RmPurchaseService
{
    /// <summary>
    /// Purchase order headers with supplier and requester names; TotalItems, PaymentStatus,
    /// HasReceipts and Items are filled by the callers.
    /// </summary>
    private IQueryable<RmPurchaseResponseModel> GetHeaderQuery(bool includeDeleted)
    {
        // Has no orderby, so any ordering comes from the caller. Supplier and requester are left
        // joins, so a header whose supplier or staff row is gone still appears.
        return from p in _context.RmPurchases.AsNoTracking()
               where includeDeleted || !p.DelFg
               join s in _context.Suppliers on p.SupplierId equals s.Id into sj
               from s in sj.DefaultIfEmpty()
               join st in _context.Staff on p.RequestedBy equals st.Id into stj
               from st in stj.DefaultIfEmpty()
               select new RmPurchaseResponseModel
               {
                   // A missing supplier gives an empty SupplierName, while a missing requester
                   // gives a null RequestedByName. TotalAmount and Status are copied as stored,
                   // and a null CreatedBy becomes 0.
                   Id = p.Id,
                   SupplierId = p.SupplierId,
                   SupplierName = s != null ? s.Name : string.Empty,
                   PurchaseNo = p.PurchaseNo,
                   PurchaseDate = p.PurchaseDate,
                   RequestedBy = p.RequestedBy,
                   RequestedByName = st != null ? st.Name : null,
                   RequestingDepartment = p.RequestingDepartment,
                   Reason = p.Reason,
                   PaymentCurrency = p.PaymentCurrency,
                   ExchangeRateId = p.ExchangeRateId,
                   TotalAmount = p.TotalAmount,
                   Status = p.Status,
                   Remark = p.Remark,
                   DelFg = p.DelFg,
                   CreatedDate = p.CreatedDate,
                   CreatedBy = p.CreatedBy ?? 0,
                   ModifiedDate = p.ModifiedDate,
                   ModifiedBy = p.ModifiedBy
               };
    }

    /// <summary>
    /// Live purchase order lines with raw material code/name and unit name; callers filter by
    /// RmPurchaseId.
    /// </summary>
    private IQueryable<RmPurchaseItemResponseModel> GetItemQuery()
    {
        // Deleted lines are always excluded, with no includeDeleted switch, even when the header
        // query includes deleted orders. The unit is reached through the raw material, so a
        // missing raw material also leaves UnitName null. Lines are ordered by ascending Id.
        return from i in _context.RmPurchaseItems.AsNoTracking()
               where !i.DelFg
               join rm in _context.RawMaterials on i.RawMaterialId equals rm.Id into rmj
               from rm in rmj.DefaultIfEmpty()
               join u in _context.ProductUnits on rm.UnitId equals (int?)u.Id into uj
               from u in uj.DefaultIfEmpty()
               orderby i.Id
               select new RmPurchaseItemResponseModel
               {
                   // The price, discount, deposit and balance fields are copied as stored. Nothing
                   // is derived from RequestedQty or OrderedQty here.
                   Id = i.Id,
                   RmPurchaseId = i.RmPurchaseId,
                   RawMaterialId = i.RawMaterialId,
                   RawMaterialCode = rm != null ? rm.RmCode : string.Empty,
                   RawMaterialName = rm != null ? rm.Name : string.Empty,
                   UnitName = u != null ? u.UnitName : null,
                   RequestedQty = i.RequestedQty,
                   OrderedQty = i.OrderedQty,
                   UnitPrice = i.UnitPrice,
                   Discount = i.Discount,
                   DepositPaid = i.DepositPaid,
                   BalanceDue = i.BalanceDue,
                   ExpectedArrivalDate = i.ExpectedArrivalDate,
                   Remark = i.Remark
               };
    }
}
