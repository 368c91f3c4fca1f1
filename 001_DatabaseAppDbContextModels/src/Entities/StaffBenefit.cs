/*
 * Maps to table staff_benefit and has the same columns as StaffDeduction. TargetMonth is a
 * nullable string rather than a date, and PayrollId is a nullable integer with no navigation.
 */
namespace Database.AppDbContextModels;

public partial class StaffBenefit
{
    public int Id { get; set; }
    public int StaffId { get; set; }
    public string PayoutFrequency { get; set; } = null!;
    public string ItemName { get; set; } = null!;
    public decimal Amount { get; set; }
    public DateOnly EntryDate { get; set; }
    public string? TargetMonth { get; set; }
    public bool IsSettled { get; set; }
    public int? PayrollId { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
