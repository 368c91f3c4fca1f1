/*
 * Maps to table staff_job_history. Position is a stored string, not a key to the position table.
 * EffectiveEndDate is nullable while EffectiveStartDate is required.
 */
namespace Database.AppDbContextModels;

public partial class StaffJobHistory
{
    public int Id { get; set; }
    public int StaffId { get; set; }
    public string Position { get; set; } = null!;
    public decimal BaseSalary { get; set; }
    public DateOnly EffectiveStartDate { get; set; }
    public DateOnly? EffectiveEndDate { get; set; }
    public string? ChangeReason { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
