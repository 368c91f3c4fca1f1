using Microsoft.EntityFrameworkCore;

namespace Domain.Features.MasterSetupFeatures.PurifiedWaterProductFeatures;

public partial class PurifiedWaterProductService
{
    /// <summary>
    /// Untracked product rows with the category and unit names left-joined, as a query not yet
    /// run, so search, sort and paging are translated into the SQL.
    /// </summary>
    private IQueryable<PurifiedWaterProductResponseModel> GetQuery(bool includeDeleted)
    {
        return from p in _context.PurifiedWaterProducts.AsNoTracking()
               where includeDeleted || !p.DelFg
               join c in _context.Categories on p.CategoryId equals c.Id into cs
               from c in cs.DefaultIfEmpty()
               join u in _context.ProductUnits on p.UnitId equals u.Id into us
               from u in us.DefaultIfEmpty()
               select new PurifiedWaterProductResponseModel
               {
                   Id = p.Id,
                   ProductCode = p.ProductCode,
                   ProductName = p.ProductName,
                   CategoryId = p.CategoryId,
                   CategoryName = c != null ? c.Name : null,
                   UnitId = p.UnitId,
                   UnitName = u != null ? u.UnitName : null,
                   Remark = p.Remark,
                   DelFg = p.DelFg,
                   CreatedDate = p.CreatedDate,
                   CreatedBy = p.CreatedBy ?? 0,
                   ModifiedDate = p.ModifiedDate,
                   ModifiedBy = p.ModifiedBy
               };
    }
}
