/*
 * Maps to table emergency_contact. StaffId is a plain integer column, with no navigation and no
 * foreign key configured in this model.
 */
namespace Database.AppDbContextModels;

public partial class EmergencyContact
{
    public int Id { get; set; }
    public int StaffId { get; set; }
    public string ContactName { get; set; } = null!;
    public string Phone { get; set; } = null!;
    public string? Relationship { get; set; }
    public string? Address { get; set; }
    public DateTime CreatedAt { get; set; }
    public bool DelFg { get; set; }
}
