/*
 * Maps to table accounts_receivable: OnModelCreating puts an underscore before each capital that
 * follows a lower-case letter or digit, then lower-cases the name. Columns follow the same
 * snake_case rule, so ArCode becomes ar_code.
 */
namespace Database.AppDbContextModels;

public partial class AccountsReceivable
{
    /// <summary>
    /// The key is a long, unlike the int keys of most other entities.
    /// </summary>
    public long Id { get; set; }
    public string ArCode { get; set; } = null!;
    public string CustomerName { get; set; } = null!;
    public string InvoiceNo { get; set; } = null!;
    public DateTime InvoiceDate { get; set; }
    public DateTime DueDate { get; set; }
    public string PaymentMethod { get; set; } = null!;
    public decimal TotalAmount { get; set; }
    public decimal PaidAmount { get; set; }
    public decimal RemainingAmount { get; set; }
    public string Status { get; set; } = null!;
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
