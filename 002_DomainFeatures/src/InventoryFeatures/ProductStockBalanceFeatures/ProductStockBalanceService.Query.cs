/*
 * Builds an unexecuted, untracked query that turns each product stock balance row into a response
 * row, with the product and its category and unit names attached. Category and unit are reached
 * only through the product, so a missing product leaves all three blank. Rows come out in
 * ascending balance Id order.
 */
using Microsoft.EntityFrameworkCore;

namespace Domain.Features.InventoryFeatures.ProductStockBalanceFeatures
{
    public partial class ProductStockBalanceService
    {
        /// <summary>
        /// Product balances with product code/name, category and unit. TotalBalance is the total
        /// that came into stock (TotalProduced); products carry no minimum level, so MinStockLevel
        /// is 0; Remark is the product's remark.
        /// </summary>
        private IQueryable<ProductStockBalanceResponseModel> GetQuery(bool includeDeleted)
        {
            // Left joins keep a balance whose product row is gone. The category and unit joins key
            // off p, so they match nothing either. The deleted flag is checked only on the
            // balance, so a soft-deleted product still supplies its names.
            return from b in _context.ProductStockBalances.AsNoTracking()
                   where includeDeleted || !b.DelFg
                   join p in _context.PurifiedWaterProducts on b.ProductId equals p.Id into pj
                   from p in pj.DefaultIfEmpty()
                   join c in _context.Categories on p.CategoryId equals (int?)c.Id into cj
                   from c in cj.DefaultIfEmpty()
                   join u in _context.ProductUnits on p.UnitId equals (int?)u.Id into uj
                   from u in uj.DefaultIfEmpty()
                   orderby b.Id
                   select new ProductStockBalanceResponseModel
                   {
                       // A missing product gives empty strings for code and name but null for
                       // category, unit and remark.
                       Id = b.Id,
                       ProductId = b.ProductId,
                       ProductCode = p != null ? p.ProductCode : string.Empty,
                       ProductName = p != null ? p.ProductName : string.Empty,
                       CategoryName = c != null ? c.Name : null,
                       UnitName = u != null ? u.UnitName : null,
                       CurrentBalance = b.CurrentBalance,
                       TotalProduced = b.TotalProduced,
                       TotalSold = b.TotalSold,
                       TotalDamaged = b.TotalDamaged,
                       TotalBalance = b.TotalProduced,
                       MinStockLevel = 0,
                       Remark = p != null ? p.Remark : null
                   };
        }
    }
}
