/*
 * Maps to table attendance_bonus_setting. BonusAmount is stored as decimal(18,2), and
 * EffectiveMonth is a date-only column.
 */
namespace Database.AppDbContextModels;

public partial class AttendanceBonusSetting
{
    public int Id { get; set; }
    public int AllowedAbsentDays { get; set; }
    public decimal BonusAmount { get; set; }
    public DateOnly EffectiveMonth { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
