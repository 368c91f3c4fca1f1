/*
 * Builds an unexecuted, untracked query of sale invoices, newest first. It attaches village and
 * township names, agent, product and the product's unit. The delete filter is applied to the
 * invoice set before the joins.
 */
using Database.AppDbContextModels;
using Microsoft.EntityFrameworkCore;

namespace Domain.Features.SalesFeatures.SaleInvoiceFeatures;

public partial class SaleInvoiceService
{
    /// <summary>
    /// Invoices shaped as response rows, with village (township list), agent, product and unit
    /// names joined; left joins keep an invoice whose master row is gone. Not executed here, so
    /// search, sort and paging are applied to it by the callers.
    /// </summary>
    private IQueryable<SaleInvoiceResponseModel> GetQuery(bool includeDeleted = false)
    {
        var invoices = _context.SaleInvoices.AsNoTracking();

        // Deleted invoices are dropped unless includeDeleted is set.
        if (!includeDeleted)
        {
            invoices = invoices.Where(x => !x.DelFg);
        }

        // Ordering is by invoice date descending. Invoices on the same date are then ordered by
        // invoice number descending. The unit is reached through the product, so an invoice with a
        // missing product also loses its unit name.
        var query =
            from s in invoices
            join v in _context.TownshipLists on s.VillageId equals v.Id into vs
            from v in vs.DefaultIfEmpty()
            join a in _context.AgentSetups on s.AgentId equals a.Id into ags
            from a in ags.DefaultIfEmpty()
            join p in _context.PurifiedWaterProducts on s.ProductId equals p.Id into ps
            from p in ps.DefaultIfEmpty()
            join u in _context.ProductUnits on p.UnitId equals u.Id into us
            from u in us.DefaultIfEmpty()
            orderby s.InvoiceDate descending, s.InvoiceNo descending
            select new SaleInvoiceResponseModel
            {
                // Joined columns are read without null checks. Translated to SQL, a missing
                // left-joined row yields null for VillageName, AgentName, ProductCode and the
                // other joined names. A null CreatedBy becomes 0.
                Id            = s.Id,
                InvoiceDate   = s.InvoiceDate,
                InvoiceNo     = s.InvoiceNo,
                VillageId     = s.VillageId,
                VillageName   = v.Name,
                TownshipName  = v.TownshipName,
                AgentId       = s.AgentId,
                AgentName     = a.AgentName,
                ProductId     = s.ProductId,
                ProductCode   = p.ProductCode,
                ProductName   = p.ProductName,
                UnitName      = u.UnitName,
                Qty           = s.Qty,
                UnitPrice     = s.UnitPrice,
                Amount        = s.Amount,
                PaymentMethod = s.PaymentMethod,
                PaymentStatus = s.PaymentStatus,
                Deposit       = s.Deposit,
                Balance       = s.Balance,
                Remark        = s.Remark,
                DelFg         = s.DelFg,
                CreatedDate   = s.CreatedDate,
                CreatedBy     = s.CreatedBy ?? 0,
                ModifiedDate  = s.ModifiedDate,
                ModifiedBy    = s.ModifiedBy
            };

        // Returned unexecuted, so nothing reaches the database until a caller enumerates it.
        return query;
    }
}
