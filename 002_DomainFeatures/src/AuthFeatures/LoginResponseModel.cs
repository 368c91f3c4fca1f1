namespace Domain.Features.AuthFeatures;

/// <summary>
/// Returned by login and refresh alike. Name falls back to Username, and Position falls back to
/// ADMIN.
/// </summary>
public class LoginResponseModel
{
    public int UserId { get; set; }

    public string Username { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public string Position { get; set; } = string.Empty;

    public string ProfileImagePath { get; set; } = string.Empty;

    /// <summary>
    /// Short-lived JWT sent as Authorization: Bearer {Token}.
    /// </summary>
    public string Token { get; set; } = string.Empty;

    public DateTime TokenExpiresAt { get; set; }

    /// <summary>
    /// Opaque token used only to obtain a new access token. Rotated on every refresh.
    /// </summary>
    public string RefreshToken { get; set; } = string.Empty;

    /// <summary>
    /// Reusing the previous refresh token after this one revokes all of the user's tokens.
    /// </summary>
    public DateTime RefreshTokenExpiresAt { get; set; }
}
