/*
 * Maps to table refresh_token. RevokeAllRefreshTokensAsync sets RevokedAt on every row of a user
 * whose RevokedAt is null and whose DelFlg is false.
 */
namespace Database.AppDbContextModels;

public partial class RefreshToken
{
    public int Id { get; set; }
    public int UserId { get; set; }
    public string TokenHash { get; set; } = null!;
    public DateTime ExpiresAt { get; set; }
    public DateTime? RevokedAt { get; set; }
    public string? ReplacedByTokenHash { get; set; }
    public string? CreatedByIp { get; set; }
    public string? DeviceName { get; set; }
    public bool DelFlg { get; set; }
}
