/*
 * Maps to table user. OnModelCreating makes Username unique and limits it to 100 characters.
 * IsActive is nullable, and like Position and RefreshToken this entity uses DelFlg.
 */
namespace Database.AppDbContextModels;

public partial class User
{
    public int Id { get; set; }
    public string Username { get; set; } = null!;
    public string PasswordHash { get; set; } = null!;
    public string? Name { get; set; }
    public string? Position { get; set; }
    public string? Email { get; set; }
    public string? Phone { get; set; }
    public string? Address { get; set; }
    public string? ProfileImagePath { get; set; }
    public int FailedLoginCount { get; set; }
    public DateTime? LockoutUntil { get; set; }
    public bool? IsActive { get; set; }
    public bool DelFlg { get; set; }
}
