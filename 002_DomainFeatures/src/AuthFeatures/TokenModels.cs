using Database.AppDbContextModels;

namespace Domain.Features.AuthFeatures;

public class AccessTokenModel
{
    public string Token { get; set; } = string.Empty;

    public DateTime ExpiresAt { get; set; }
}

public class RefreshTokenModel
{
    /// <summary>
    /// Raw token returned to the client. It is never stored.
    /// </summary>
    public string RawToken { get; set; } = string.Empty;

    /// <summary>
    /// Hash of the raw token. Only this hash is stored.
    /// </summary>
    public string TokenHash { get; set; } = string.Empty;

    /// <summary>
    /// Copied onto the stored row. Refresh rejects the token once now reaches this time.
    /// </summary>
    public DateTime ExpiresAt { get; set; }
}
