/*
 * There is one row per InvoiceDate, because OnModelCreating makes that date the primary key.
 */
namespace Database.AppDbContextModels;

public partial class SaleInvoiceDailyCounter
{
    public DateOnly InvoiceDate { get; set; }
    public int LastNumber { get; set; }
}
