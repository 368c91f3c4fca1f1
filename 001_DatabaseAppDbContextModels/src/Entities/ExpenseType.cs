/*
 * Maps to table expense_type and is keyed by a long Id. ExpenseRecord holds no key to this table.
 */
namespace Database.AppDbContextModels;

public partial class ExpenseType
{
    public long Id { get; set; }
    public string ExpenseTypeCode { get; set; } = null!;
    public string ExpenseTypeName { get; set; } = null!;
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
