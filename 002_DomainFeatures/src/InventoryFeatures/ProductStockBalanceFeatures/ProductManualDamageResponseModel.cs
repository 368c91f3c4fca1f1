/*
 * Read model for a manual damage entry, with the product's code and name beside its id for
 * display.
 */
namespace Domain.Features.InventoryFeatures.ProductStockBalanceFeatures
{
    public class ProductManualDamageResponseModel
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public string ProductCode { get; set; } = string.Empty;
        public string ProductName { get; set; } = string.Empty;
        public decimal DamagedQty { get; set; }
        public DateOnly DamageDate { get; set; }
        public string? Reason { get; set; }
        public string? Remark { get; set; }
    }
}
