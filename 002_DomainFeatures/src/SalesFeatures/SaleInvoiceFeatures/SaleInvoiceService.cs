/*
 * Manages sale invoices and keeps each product's ProductStockBalance row in step with them.
 * Create, update and delete each run in one database transaction, so the invoice change and the
 * stock change are saved or rolled back together. Create and update share ValidateRequestAsync,
 * which checks the fields and the referenced village, agent and product rows; any failure returns
 * a validation Result before anything is saved. Create takes its invoice number from a per-date
 * counter table. Update moves stock through ApplyStockDeltaForUpdateAsync, and delete puts the
 * sold quantity back. Reads go through GetQuery.
 */
using Database.AppDbContextModels;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;
using Mapster;

namespace Domain.Features.SalesFeatures.SaleInvoiceFeatures;

/// <summary>
/// ရောင်းချရန်ဘောက်ချာ Service
/// </summary>
public partial class SaleInvoiceService : ISaleInvoiceService
{
    private readonly AppDbContext _context;
    private readonly IBaseService _baseService;

    public SaleInvoiceService(AppDbContext context, IBaseService baseService)
    {
        _context = context;
        _baseService = baseService;
    }

    /// <summary>Create a new sale invoice. Invoice no auto-generated: INV-{date}{counter}</summary>
    public async Task<Result<SaleInvoiceResponseModel>> CreateSaleInvoiceAsync(SaleInvoiceRequestModel request)
    {
        // Started before the counter upsert so that the counter increment, the new invoice and the
        // stock change commit or roll back as one; an early return disposes the transaction
        // without committing.
        using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {
            // ------- Validation -------
            var validationError = await ValidateRequestAsync(request);
            if (validationError != null)
                return Result<SaleInvoiceResponseModel>.ValidationError(validationError);

            // ------- Stock Check -------
            var stockBalance = await _context.ProductStockBalances
                .AsTracking()
                .FirstOrDefaultAsync(x => x.ProductId == request.ProductId && !x.DelFg);

            // A product with no stock row counts as zero stock, and ValidateRequestAsync requires
            // Qty > 0, so a missing row always fails this check; that is why stockBalance can be
            // dereferenced with ! below.
            var currentStock = stockBalance?.CurrentBalance ?? 0m;
            if (request.Qty > currentStock)
                return Result<SaleInvoiceResponseModel>.ValidationError(
                    $"ကုန်ပစ္စည်း လက်ကျန် မလုံလောက်ပါ။ (လက်ကျန်: {currentStock:N0})");

            // ------- Auto-generate Invoice No -------
            var now = _baseService.CurrentMyanmarDateTime;
            // The number is built from the invoice date in the request, not from now, so a
            // back-dated invoice takes the next counter value of that earlier day.
            var invoiceNo = await GenerateInvoiceNoAsync(request.InvoiceDate);

            // ------- Amount Calculation -------
            var amount = request.Qty * request.UnitPrice;

            // Qty 10 at UnitPrice 500 gives Amount 5000; with a Deposit of 2000, Balance is 3000.
            // Validation keeps Deposit within Amount, so Balance is not negative. A CreatedBy of 0
            // is stored as null.
            var invoice = new SaleInvoice
            {
                InvoiceNo        = invoiceNo,
                InvoiceDate      = request.InvoiceDate,
                VillageId        = request.VillageId,
                AgentId          = request.AgentId,
                ProductId        = request.ProductId,
                Qty              = request.Qty,
                UnitPrice        = request.UnitPrice,
                Amount           = amount,
                PaymentMethod    = request.PaymentMethod,
                PaymentStatus    = string.IsNullOrWhiteSpace(request.PaymentStatus)
                                    ? "Unpaid" : request.PaymentStatus,
                Deposit          = request.Deposit,                    // စရံ ပမာဏ
                Balance          = amount - request.Deposit,           // လက်ကျန်
                Remark           = request.Remark,
                CreatedDate      = now,
                CreatedBy        = request.CreatedBy == 0 ? null : request.CreatedBy,
                DelFg            = false
            };

            // The invoice and the stock changes below are only tracked at this point; the single
            // SaveChangesAsync writes both.
            await _context.SaleInvoices.AddAsync(invoice);

            // ------- Decrement Stock -------
            stockBalance!.CurrentBalance -= request.Qty;
            stockBalance.TotalSold       += request.Qty;
            stockBalance.ModifiedDate     = now;
            stockBalance.ModifiedBy       = request.CreatedBy == 0 ? null : request.CreatedBy;

            // Saving before committing means a failed save lands in the catch and rolls back,
            // counter upsert included.
            await _context.SaveChangesAsync();
            await transaction.CommitAsync();

            return Result<SaleInvoiceResponseModel>.Success("{0} is created successfully.".Format("Sale Invoice"));
        }
        catch (Exception)
        {
            // Failures are rolled back and rethrown, so the caller gets the original exception and
            // not a Result.
            await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>Update existing sale invoice. Invoice no is NOT changed on update.</summary>
    public async Task<Result<SaleInvoiceResponseModel>> UpdateSaleInvoiceAsync(SaleInvoiceRequestModel request)
    {
        using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {
            // An id of 0 or less is refused before any query runs.
            if (request.Id <= 0)
                return Result<SaleInvoiceResponseModel>.ValidationError("ဘောက်ချာ မတွေ့ပါ။");

            var validationError = await ValidateRequestAsync(request);
            if (validationError != null)
                return Result<SaleInvoiceResponseModel>.ValidationError(validationError);

            // Tracked so that the field assignments below are written by SaveChangesAsync.
            var invoice = await _context.SaleInvoices
                .AsTracking()
                .FirstOrDefaultAsync(x => x.Id == request.Id && !x.DelFg);

            if (invoice == null)
                return Result<SaleInvoiceResponseModel>.NotFoundError("{0} is not found.".Format("Sale Invoice"));

            var now = _baseService.CurrentMyanmarDateTime;
            // The stored ProductId and Qty are passed as the old values before the invoice fields
            // are overwritten; doing this after the assignments would lose them.
            var stockProcessError = await ApplyStockDeltaForUpdateAsync(
                invoice.ProductId, request.ProductId,
                invoice.Qty, request.Qty, now, request.ModifiedBy);
            if (stockProcessError != null)
                return Result<SaleInvoiceResponseModel>.ValidationError(stockProcessError);

            var amount = request.Qty * request.UnitPrice;

            // InvoiceNo, InvoiceDate and the created fields are left as they were, so the number
            // issued at creation stays fixed.
            invoice.VillageId     = request.VillageId;
            invoice.AgentId       = request.AgentId;
            invoice.ProductId     = request.ProductId;
            invoice.Qty           = request.Qty;
            invoice.UnitPrice     = request.UnitPrice;
            invoice.Amount        = amount;
            invoice.PaymentMethod = request.PaymentMethod;
            invoice.PaymentStatus = string.IsNullOrWhiteSpace(request.PaymentStatus)
                                     ? invoice.PaymentStatus : request.PaymentStatus;
            invoice.Deposit       = request.Deposit;              // စရံ ပမာဏ
            invoice.Balance       = amount - request.Deposit;     // လက်ကျန်
            invoice.Remark        = request.Remark;
            invoice.ModifiedDate  = now;
            invoice.ModifiedBy    = request.ModifiedBy;

            await _context.SaveChangesAsync();
            await transaction.CommitAsync();

            return Result<SaleInvoiceResponseModel>.Success("{0} is updated successfully.".Format("Sale Invoice"));
        }
        catch (Exception)
        {
            await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>Soft-delete a sale invoice and restore stock balance.</summary>
    public async Task<Result<SaleInvoiceResponseModel>> DeleteSaleInvoiceAsync(int id)
    {
        using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {
            // Only a non-deleted invoice is found, so deleting the same invoice twice returns not
            // found and does not put its stock back a second time.
            var invoice = await _context.SaleInvoices
                .AsTracking()
                .FirstOrDefaultAsync(x => x.Id == id && !x.DelFg);

            if (invoice == null)
                return Result<SaleInvoiceResponseModel>.NotFoundError("{0} is not found.".Format("Sale Invoice"));

            var now = _baseService.CurrentMyanmarDateTime;

            // Restore stock
            var stockBalance = await GetOrCreateProductStockBalanceAsync(invoice.ProductId, now);
            // Reverses the sale: Qty goes back into CurrentBalance and comes off TotalSold. If the
            // product has no stock row, one is added starting from zeros and saved with these
            // values.
            stockBalance.CurrentBalance += invoice.Qty;
            stockBalance.TotalSold      -= invoice.Qty;
            stockBalance.ModifiedDate    = now;

            // Soft delete: the row stays, flagged with DelFg.
            invoice.DelFg        = true;
            invoice.ModifiedDate = now;

            await _context.SaveChangesAsync();
            await transaction.CommitAsync();

            return Result<SaleInvoiceResponseModel>.Success("{0} is deleted successfully.".Format("Sale Invoice"));
        }
        catch (Exception)
        {
            await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>Get sale invoice by ID.</summary>
    public async Task<Result<SaleInvoiceResponseModel>> GetSaleInvoiceByIdAsync(int id)
    {
        // The DelFg check below rejects a soft-deleted invoice even though the query is built with
        // true.
        var result = await GetQuery(true)
            .FirstOrDefaultAsync(x => x.Id == id);

        if (result == null || result.DelFg)
            return Result<SaleInvoiceResponseModel>.NotFoundError("{0} is not found.".Format("Sale Invoice"));

        return Result<SaleInvoiceResponseModel>.Success(result, "Success");
    }

    /// <summary>Get paginated sale invoice list.</summary>
    public async Task<Result<PagingResponse<SaleInvoiceResponseModel>>> GetPagination(SaleInvoiceListRequestModel request)
    {
        // Whether deleted invoices appear in the list is left to the caller through
        // IncludeDeleted.
        var query = GetQuery(request.IncludeDeleted);

        // Only these names are offered to Search as searchable columns. The filtered result is
        // then sorted and paged with the same PageSetting.
        var searchableColumn = new List<string> { "InvoiceNo", "VillageName", "AgentName", "ProductCode", "ProductName" };
        var result = query.Search(request.PageSetting, searchableColumn).Sort(request.PageSetting);

        return result.ToPageResponse(request.PageSetting);
    }

    // ===================== Private Helpers =====================

    /// <summary>
    /// Invoice no for sale: INV-{yyyyMMdd}{counter:D4}, based on a daily counter table.
    /// Retries while the generated number already exists.
    /// </summary>
    private async Task<string> GenerateInvoiceNoAsync(DateOnly invoiceDate)
    {
        string invoiceNo;
        bool exists;

        // The first upsert for a date inserts last_number 1 and each later one adds 1, so the
        // third invoice on a date gets counter 3. If that number already exists on any
        // SaleInvoice, deleted ones included because the check ignores DelFg, the loop upserts
        // again and tries the next counter.
        do
        {
            // Upsert daily counter (thread-safe via DB unique + increment)
            await _context.Database.ExecuteSqlInterpolatedAsync(
                $"""
                    INSERT INTO sale_invoice_daily_counter (invoice_date, last_number)
                    VALUES ({invoiceDate}, 1)
                    ON DUPLICATE KEY UPDATE last_number = last_number + 1
                """);

            // Reads back the value just written. The upsert ran on the same connection inside the
            // caller's transaction, so this read sees its increment.
            var counter = await _context.SaleInvoiceDailyCounters
                .Where(x => x.InvoiceDate == invoiceDate)
                .Select(x => x.LastNumber)
                .FirstAsync();

            // D4 pads the counter to four digits, so counter 3 gives INV-{yyyyMMdd}0003; from
            // 10000 upward the counter prints with more digits.
            invoiceNo = $"INV-{invoiceDate:yyyyMMdd}{counter:D4}";
            exists = await _context.SaleInvoices.AnyAsync(x => x.InvoiceNo == invoiceNo);
        }
        while (exists);

        return invoiceNo;
    }

    /// <summary>Adjusts ProductStockBalance when product or qty changes during update.</summary>
    private async Task<string?> ApplyStockDeltaForUpdateAsync(
        int oldProductId, int newProductId,
        decimal oldQty, decimal newQty,
        DateTime now, int? modifiedBy)
    {
        // Same product: the old quantity is added back first. With CurrentBalance 40 and an old
        // Qty of 10, available stock is 50. A new Qty of 15 leaves 35 and raises TotalSold by 5; a
        // new Qty of 60 is refused.
        if (oldProductId == newProductId)
        {
            var stockBalance = await GetOrCreateProductStockBalanceAsync(newProductId, now, modifiedBy);
            var availableStock = stockBalance.CurrentBalance + oldQty;
            if (newQty > availableStock)
                return $"ကုန်ပစ္စည်း လက်ကျန် မလုံလောက်ပါ။ (လက်ကျန်: {availableStock:N0})";

            stockBalance.CurrentBalance  = availableStock - newQty;
            stockBalance.TotalSold      += -oldQty + newQty;
            stockBalance.ModifiedDate    = now;
            stockBalance.ModifiedBy      = modifiedBy;
        }
        else
        {
            // Different product: the new product's stock is checked before anything changes, so a
            // refusal leaves both rows untouched. Only then does the old quantity go back to the
            // old product and the new quantity come off the new one.
            var newStock = await GetOrCreateProductStockBalanceAsync(newProductId, now, modifiedBy);
            if (newQty > newStock.CurrentBalance)
                return $"ကုန်ပစ္စည်း လက်ကျန် မလုံလောက်ပါ။ (လက်ကျန်: {newStock.CurrentBalance:N0})";

            var oldStock = await GetOrCreateProductStockBalanceAsync(oldProductId, now, modifiedBy);
            oldStock.CurrentBalance += oldQty;
            oldStock.TotalSold      -= oldQty;
            oldStock.ModifiedDate    = now;
            oldStock.ModifiedBy      = modifiedBy;

            newStock.CurrentBalance -= newQty;
            newStock.TotalSold      += newQty;
            newStock.ModifiedDate    = now;
            newStock.ModifiedBy      = modifiedBy;
        }

        // Null means the adjustment was applied; a message string is turned into a validation
        // error by the caller.
        return null;
    }

    /// <summary>Get or create ProductStockBalance row for a product.</summary>
    private async Task<ProductStockBalance> GetOrCreateProductStockBalanceAsync(
        int productId, DateTime now, int? userId = null)
    {
        // Only a non-deleted row counts. Tracking lets callers change the returned row and have
        // SaveChangesAsync write it.
        var stockBalance = await _context.ProductStockBalances
            .AsTracking()
            .FirstOrDefaultAsync(x => x.ProductId == productId && !x.DelFg);

        if (stockBalance != null)
            return stockBalance;

        stockBalance = new ProductStockBalance
        {
            ProductId      = productId,
            CurrentBalance = 0m,
            TotalProduced  = 0m,
            TotalSold      = 0m,
            TotalDamaged   = 0m,
            CreatedDate    = now,
            CreatedBy      = userId,
            DelFg          = false
        };

        // The new row is only added to the context here; the caller's SaveChangesAsync writes it
        // together with the other changes.
        await _context.ProductStockBalances.AddAsync(stockBalance);
        return stockBalance;
    }

    /// <summary>Full validation for request.</summary>
    private async Task<string?> ValidateRequestAsync(SaleInvoiceRequestModel request)
    {
        // Checks run in order and the first failing message is returned. The field checks come
        // before the database lookups, so a malformed request triggers no queries.
        if (request.VillageId <= 0)
            return "ကျေးရွာ ရွေးချယ်ရန် လိုအပ်ပါသည်။";

        if (request.AgentId <= 0)
            return "ကိုယ်စားလှယ် ရွေးချယ်ရန် လိုအပ်ပါသည်။";

        if (request.ProductId <= 0)
            return "ထုတ်ကုန် ရွေးချယ်ရန် လိုအပ်ပါသည်။";

        if (request.Qty <= 0)
            return "အရေအတွက် သည် ၀ ထက် ကြီးရပါမည်။";

        if (request.UnitPrice < 0)
            return "တစ်ယူနစ် ဈေးနှုန်း သည် ၀ ထက် နည်း၍ မရပါ။";

        // ------- လက်ကျန်ငွေ(တွက်ချက်မှု) Validation -------
        if (request.Deposit < 0)
            return "စရံ ပမာဏ သည် ၀ ထက် နည်း၍ မရပါ။";

        // Deposit may not exceed Qty × UnitPrice; for 10 × 500, a deposit of 5000 passes and 5001
        // fails.
        if (request.Deposit > request.Qty * request.UnitPrice)
            return "စရံ ပမာဏ သည် ကျသင့်ငွေ ထက် မပိုရပါ။";

        // Only the exact strings "Unpaid" and "Paid" pass; the comparison is case-sensitive, and
        // null or blank fail.
        if (request.PaymentStatus != "Unpaid" && request.PaymentStatus != "Paid")
            return "ငွေပေးချေမှု အခြေအနေ မှားယွင်းနေပါသည်။";

        // The invoice date may be today or earlier, with today taken from the service's Myanmar
        // date and time.
        var currentDate = DateOnly.FromDateTime(_baseService.CurrentMyanmarDateTime);
        if (request.InvoiceDate > currentDate)
            return "ရက်စွဲ သည် ယနေ့ (သို့) ယခင်ရက်စွဲ သာ ဖြစ်ရပါမည်။";

        // VillageId is looked up in TownshipLists. Soft-deleted village, agent and product rows
        // count as missing.
        var villageExists = await _context.TownshipLists.AnyAsync(x => x.Id == request.VillageId && !x.DelFg);
        if (!villageExists)
            return "ကျေးရွာ မတွေ့ပါ။";

        var agentExists = await _context.AgentSetups.AnyAsync(x => x.Id == request.AgentId && !x.DelFg);
        if (!agentExists)
            return "ကိုယ်စားလှယ် မတွေ့ပါ။";

        var productExists = await _context.PurifiedWaterProducts.AnyAsync(x => x.Id == request.ProductId && !x.DelFg);
        if (!productExists)
            return "ထုတ်ကုန် မတွေ့ပါ။";

        return null;
    }
}
