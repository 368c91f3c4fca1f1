/*
 * Maps to table staff_attendance. StaffId and SupervisorId are plain integers with no navigation,
 * and Status is a required free string.
 */
namespace Database.AppDbContextModels;

public partial class StaffAttendance
{
    public int Id { get; set; }
    public int StaffId { get; set; }
    public int SupervisorId { get; set; }
    public DateOnly AttendanceDate { get; set; }
    public string Status { get; set; } = null!;
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
