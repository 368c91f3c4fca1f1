/*
 * Maps to table expense_record. ExpenseNo, ExpenseType, PaymentMethod and Status are free strings,
 * with no foreign key or navigation to ExpenseType or to any other entity.
 */
namespace Database.AppDbContextModels;

public partial class ExpenseRecord
{
    public int Id { get; set; }
    public string ExpenseNo { get; set; } = null!;
    public DateOnly ExpenseDate { get; set; }
    public string ExpenseTitle { get; set; } = null!;
    public string ExpenseType { get; set; } = null!;
    public string? Description { get; set; }
    public decimal Amount { get; set; }
    public decimal Tax { get; set; }
    /// <summary>
    /// Amount, Tax and TotalAmount are separate stored columns with scale 2. Nothing in the model
    /// computes TotalAmount from the other two.
    /// </summary>
    public decimal TotalAmount { get; set; }
    public string PayeeName { get; set; } = null!;
    public string? PayeeAddress { get; set; }
    public string PaymentMethod { get; set; } = null!;
    public string? CashBankAccount { get; set; }
    public string? ReferenceNo { get; set; }
    public string? Department { get; set; }
    public string Status { get; set; } = null!;
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
