/*
 * Builds an unexecuted, untracked query of raw materials with category and unit names left-joined.
 * Soft-deleted rows are included only when asked. Callers' search, sort and paging then run in
 * SQL.
 */
using Microsoft.EntityFrameworkCore;

namespace Domain.Features.MasterSetupFeatures.RawMaterialFeatures
{
    public partial class RawMaterialService
    {
        /// <summary>
        /// Untracked raw-material rows with the category and unit names left-joined, as a query not
        /// yet run, so search, sort and paging are translated into the SQL.
        /// </summary>
        private IQueryable<RawMaterialResponseModel> GetQuery(bool includeDeleted)
        {
            // Has no orderby, so row order is up to the caller.
            return from r in _context.RawMaterials.AsNoTracking()
                   where includeDeleted || !r.DelFg
                   join c in _context.Categories on r.CategoryId equals c.Id into cs
                   from c in cs.DefaultIfEmpty()
                   join u in _context.ProductUnits on r.UnitId equals u.Id into us
                   from u in us.DefaultIfEmpty()
                   select new RawMaterialResponseModel
                   {
                       // MinStockLevel is passed through unchanged. The stock balance query
                       // compares it with the current balance to decide Low status. A null
                       // CreatedBy is reported as 0.
                       Id = r.Id,
                       RmCode = r.RmCode,
                       Name = r.Name,
                       CategoryId = r.CategoryId,
                       CategoryName = c != null ? c.Name : null,
                       UnitId = r.UnitId,
                       UnitName = u != null ? u.UnitName : null,
                       MinStockLevel = r.MinStockLevel,
                       Remark = r.Remark,
                       DelFg = r.DelFg,
                       CreatedDate = r.CreatedDate,
                       CreatedBy = r.CreatedBy ?? 0,
                       ModifiedDate = r.ModifiedDate,
                       ModifiedBy = r.ModifiedBy
                   };
        }
    }
}
