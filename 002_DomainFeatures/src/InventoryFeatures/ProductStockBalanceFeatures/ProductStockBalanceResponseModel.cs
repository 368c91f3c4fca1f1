/*
 * Per-product stock figures for the balance list and page, carrying category and unit names for
 * display.
 */
namespace Domain.Features.InventoryFeatures.ProductStockBalanceFeatures
{
    public class ProductStockBalanceResponseModel
    {
        public int Id { get; set; }

        public int ProductId { get; set; }
        public string ProductCode { get; set; } = string.Empty;
        public string ProductName { get; set; } = string.Empty;
        public string? CategoryName { get; set; }
        public string? UnitName { get; set; }

        public decimal CurrentBalance { get; set; }
        public decimal TotalProduced { get; set; }
        public decimal TotalSold { get; set; }
        public decimal TotalDamaged { get; set; }
        public decimal TotalBalance { get; set; }
        public decimal MinStockLevel { get; set; }
        public string Remark { get; set; }
        
        /// <summary>
        /// True only for a positive CurrentBalance. A balance of 0 or below gives false.
        /// </summary>
        public bool CanRecordDamage => CurrentBalance > 0;
    }
}
