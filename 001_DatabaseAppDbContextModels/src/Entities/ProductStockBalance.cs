/*
 * Maps to table product_stock_balance. CurrentBalance and the produced, sold and damaged totals
 * are separate stored decimal(18,2) columns. The model does not derive any one of them from the
 * others.
 */
namespace Database.AppDbContextModels;

public partial class ProductStockBalance
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public decimal CurrentBalance { get; set; }
    public decimal TotalProduced { get; set; }
    public decimal TotalSold { get; set; }
    public decimal TotalDamaged { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
