/*
 * Maps to table supplier, and RmPurchase reaches it through SupplierId by convention. ExchangeRate
 * here is a stored decimal(18,2) value, not a link to the exchange_rate table, and IsActive is a
 * nullable bool.
 */
namespace Database.AppDbContextModels;

public partial class Supplier
{
    public int Id { get; set; }
    public string SupplierCode { get; set; } = null!;
    public string Name { get; set; } = null!;
    public string? ContactPerson { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? Address { get; set; }
    public string? BankAccountDetails { get; set; }
    public string? PaymentCurrency { get; set; }
    public decimal? ExchangeRate { get; set; }
    public string? Remark { get; set; }
    public bool? IsActive { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
