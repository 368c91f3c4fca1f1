/*
 * Read model for one Accounts Receivable row, filled by the service's projection. RemainingAmount
 * and Status are copied from the values stored at save time and are not recalculated on read.
 * DelFg lets a history view show soft-deleted rows.
 */
namespace Domain.Features.ExpenseFeatures.AccountsReceivableFeatures;

public class AccountsReceivableResponseModel
{
    public long Id { get; set; }

    public string ArCode { get; set; } = string.Empty;

    public string CustomerName { get; set; } = string.Empty;

    public string InvoiceNo { get; set; } = string.Empty;

    public DateTime InvoiceDate { get; set; }

    public DateTime DueDate { get; set; }

    public string PaymentMethod { get; set; } = string.Empty;

    public decimal TotalAmount { get; set; }

    public decimal PaidAmount { get; set; }

    /// <summary>
    /// Never negative: when the paid amount exceeds the total, the service stores 0.
    /// </summary>
    public decimal RemainingAmount { get; set; }

    /// <summary>
    /// Display text: မပေးရသေး, တစိတ်တပိုင်း, or ပေးပြီး.
    /// </summary>
    public string Status { get; set; } = string.Empty;

    public string Remark { get; set; }

    public bool DelFg { get; set; }

    public DateTime CreatedDate { get; set; }

    public int? CreatedBy { get; set; }

    public DateTime? ModifiedDate { get; set; }

    public int? ModifiedBy { get; set; }
}
