/*
 * Maps to table staff_audit_log. OldValue and NewValue are nullable strings, and the table has no
 * DelFg column.
 */
namespace Database.AppDbContextModels;

public partial class StaffAuditLog
{
    public int Id { get; set; }
    public int StaffId { get; set; }
    public string FieldChanged { get; set; } = null!;
    public string? OldValue { get; set; }
    public string? NewValue { get; set; }
    public DateTime ChangedAt { get; set; }
    public int? ChangedBy { get; set; }
}
