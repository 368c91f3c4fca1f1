/*
 * Builds the query that presents raw-material withdrawals as issue rows, newest first. It attaches
 * the raw material, its category and unit, the product, both staff members and the material's live
 * stock balance. The static BuildQuery takes the context as an argument, so it can be used without
 * a service instance. The instance GetQuery simply passes its own context to it.
 */
using Database.AppDbContextModels;
using Microsoft.EntityFrameworkCore;

namespace Domain.Features.InventoryFeatures.RawMaterialIssueFeatures;

public partial class RawMaterialIssueService
{
    /// <summary>
    /// Delegates so that this service and outside callers share one projection.
    /// </summary>
    private IQueryable<RawMaterialIssueResponseModel> GetQuery(bool includeDeleted) => BuildQuery(_context, includeDeleted);

    /// <summary>
    /// Withdrawals shaped as issues, with raw material, category, unit, product and the requesting
    /// and issuing staff. RemainingQuantity is the raw material's current stock balance (the
    /// desktop shows it as the quantity left). Also read by FinishedGoodsProductionService.
    /// </summary>
    internal static IQueryable<RawMaterialIssueResponseModel> BuildQuery(AppDbContext context, bool includeDeleted)
    {
        // Each join is a left join, so a withdrawal whose raw material, product or staff row is
        // missing still appears, with those fields null or empty. Category and unit hang off the
        // raw material. ApprovedBy is compared as int?, so a withdrawal with no approver keeps its
        // row and gets null issuer fields.
        return from w in context.RmWithdrawals.AsNoTracking()
               where includeDeleted || !w.DelFg
               join rm in context.RawMaterials on w.RawMaterialId equals rm.Id into rmj
               from rm in rmj.DefaultIfEmpty()
               join c in context.Categories on rm.CategoryId equals (int?)c.Id into cj
               from c in cj.DefaultIfEmpty()
               join u in context.ProductUnits on rm.UnitId equals (int?)u.Id into uj
               from u in uj.DefaultIfEmpty()
               join p in context.PurifiedWaterProducts on w.ProductId equals (int?)p.Id into pj
               from p in pj.DefaultIfEmpty()
               join rs in context.Staff on w.RequestedBy equals rs.Id into rsj
               from rs in rsj.DefaultIfEmpty()
               join iss in context.Staff on w.ApprovedBy equals (int?)iss.Id into issj
               from iss in issj.DefaultIfEmpty()
               orderby w.Id descending
               select new RawMaterialIssueResponseModel
               {
                   // RemainingQuantity is a correlated subquery that takes the first live balance
                   // row for the same raw material, with no ordering. If there is no such row, or
                   // its balance is null, the value is 0. ProductionProductName falls back to the
                   // name stored on the withdrawal when the product row is missing. A null
                   // CreatedBy becomes 0.
                   Id = w.Id,
                   IssueNo = w.WithdrawalNo,
                   IssueDate = w.WithdrawalDate,
                   RawMaterialCategoryId = rm != null ? rm.CategoryId : null,
                   RawMaterialCategoryName = c != null ? c.Name : null,
                   RawMaterialId = w.RawMaterialId,
                   RawMaterialCode = rm != null ? rm.RmCode : string.Empty,
                   RawMaterialName = rm != null ? rm.Name : string.Empty,
                   Unit = u != null ? u.UnitName : null,
                   RequiredQuantity = w.RequiredQty,
                   IssuedQuantity = w.IssuedQty,
                   RemainingQuantity = context.RmStockBalances
                       .Where(b => b.RawMaterialId == w.RawMaterialId && !b.DelFg)
                       .Select(b => b.CurrentBalance)
                       .FirstOrDefault() ?? 0m,
                   ProductId = w.ProductId,
                   ProductCode = p != null ? p.ProductCode : null,
                   ProductionProductName = p != null ? p.ProductName : w.ProductName,
                   RequestedByStaffId = w.RequestedBy,
                   RequestedByStaffCode = rs != null ? rs.StaffCode : null,
                   RequestedByStaffName = rs != null ? rs.Name : null,
                   IssuedByStaffId = w.ApprovedBy,
                   IssuedByStaffCode = iss != null ? iss.StaffCode : null,
                   IssuedByStaffName = iss != null ? iss.Name : null,
                   Remark = w.Remark,
                   DelFg = w.DelFg,
                   CreatedDate = w.CreatedDate,
                   CreatedBy = w.CreatedBy ?? 0,
                   ModifiedDate = w.ModifiedDate,
                   ModifiedBy = w.ModifiedBy
               };
    }
}
