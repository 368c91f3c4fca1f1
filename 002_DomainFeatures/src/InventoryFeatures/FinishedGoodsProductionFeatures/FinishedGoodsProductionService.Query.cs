/*
 * Builds the read-only queries for production runs, for their raw-material consumptions and for
 * the issues a run can draw on. Each returns an IQueryable that callers can filter further or run.
 * GetQuery and GetConsumptionQuery use left joins, so a run or consumption still appears when its
 * product, category, unit, inspector, issue or raw material row is missing, with empty strings or
 * nulls in its place. GetAvailableRawMaterialIssueQuery reuses the raw-material issue feature's
 * query rather than building its own.
 */
using Domain.Features.InventoryFeatures.RawMaterialIssueFeatures;
using Microsoft.EntityFrameworkCore;

namespace Domain.Features.InventoryFeatures.FinishedGoodsProductionFeatures
{
    public partial class FinishedGoodsProductionService
    {
        /// <summary>
        /// Production runs with product code/name, category, unit and inspector; IsRmLinked when
        /// the run has live raw-material consumptions.
        /// </summary>
        private IQueryable<FinishedGoodsProductionResponseModel> GetQuery(bool includeDeleted)
        {
            // Each DefaultIfEmpty makes a left join. Category and unit hang off the product, so
            // with no product they come out null as well. Deleted runs stay only when
            // includeDeleted is true, and the newest Id comes first.
            return from f in _context.FinishedGoodsProductions.AsNoTracking()
                   where includeDeleted || !f.DelFg
                   join p in _context.PurifiedWaterProducts on f.ProductId equals p.Id into pj
                   from p in pj.DefaultIfEmpty()
                   join c in _context.Categories on p.CategoryId equals (int?)c.Id into cj
                   from c in cj.DefaultIfEmpty()
                   join u in _context.ProductUnits on p.UnitId equals (int?)u.Id into uj
                   from u in uj.DefaultIfEmpty()
                   join s in _context.Staff on f.InspectorStaffId equals (int?)s.Id into sj
                   from s in sj.DefaultIfEmpty()
                   orderby f.Id descending
                   select new FinishedGoodsProductionResponseModel
                   {
                       // A null CreatedBy becomes 0. IsRmLinked is a per-row subquery that is true
                       // while at least one consumption for this run has DelFg unset, so a run
                       // whose consumptions were all soft-deleted reads false.
                       Id = f.Id,
                       ProductionNo = f.ProductionNo,
                       ProductId = f.ProductId,
                       ProductCode = p != null ? p.ProductCode : string.Empty,
                       ProductName = p != null ? p.ProductName : string.Empty,
                       CategoryName = c != null ? c.Name : null,
                       UnitName = u != null ? u.UnitName : null,
                       ProductionDate = f.ProductionDate,
                       ProducedQty = f.ProducedQty,
                       DamagedQty = f.DamagedQty,
                       NetGoodQty = f.NetGoodQty,
                       InspectorStaffId = f.InspectorStaffId,
                       InspectorStaffCode = s != null ? s.StaffCode : null,
                       InspectorStaffName = s != null ? s.Name : null,
                       WasteRemark = f.WasteRemark,
                       Remark = f.Remark,
                       DelFg = f.DelFg,
                       CreatedDate = f.CreatedDate,
                       CreatedBy = f.CreatedBy ?? 0,
                       ModifiedDate = f.ModifiedDate,
                       ModifiedBy = f.ModifiedBy,
                       IsRmLinked = _context.ProductionRmConsumptions.Any(x => x.FinishedGoodsProductionId == f.Id && !x.DelFg)
                   };
        }

        /// <summary>
        /// Live consumptions (an update soft-deletes the old rows) with issue number and raw
        /// material code/name; callers filter by FinishedGoodsProductionId.
        /// </summary>
        private IQueryable<ProductionRmConsumptionResponseModel> GetConsumptionQuery()
        {
            // Rows come in ascending Id order. RmWithdrawalId is nullable, so a consumption with
            // no issue keeps its row and gets a null IssueNo.
            return from x in _context.ProductionRmConsumptions.AsNoTracking()
                   where !x.DelFg
                   join w in _context.RmWithdrawals on x.RmWithdrawalId equals (int?)w.Id into wj
                   from w in wj.DefaultIfEmpty()
                   join rm in _context.RawMaterials on x.RawMaterialId equals rm.Id into rmj
                   from rm in rmj.DefaultIfEmpty()
                   orderby x.Id
                   select new ProductionRmConsumptionResponseModel
                   {
                       // A missing raw material row yields an empty code and name rather than
                       // null.
                       Id = x.Id,
                       FinishedGoodsProductionId = x.FinishedGoodsProductionId,
                       RmWithdrawalId = x.RmWithdrawalId,
                       IssueNo = w != null ? w.WithdrawalNo : null,
                       RawMaterialId = x.RawMaterialId,
                       RawMaterialCode = rm != null ? rm.RmCode : string.Empty,
                       RawMaterialName = rm != null ? rm.Name : string.Empty,
                       UsedQty = x.UsedQty,
                       Remark = x.Remark
                   };
        }

        /// <summary>
        /// Raw-material issues a run can draw on: every live (not deleted) issue.
        /// </summary>
        private IQueryable<RawMaterialIssueResponseModel> GetAvailableRawMaterialIssueQuery()
        {
            // This passes includeDeleted: false, while the shape and the ordering come from
            // BuildQuery, so any change there also changes the issues offered here.
            return RawMaterialIssueService.BuildQuery(_context, includeDeleted: false);
        }
    }
}
