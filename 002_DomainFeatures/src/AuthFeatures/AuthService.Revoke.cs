using Microsoft.EntityFrameworkCore;

namespace Domain.Features.AuthFeatures;

public partial class AuthService
{
    /// <summary>
    /// Revokes every live refresh token of the user (the whole token family).
    /// </summary>
    private async Task RevokeAllRefreshTokensAsync(int userId, DateTime now)
    {
        var tokens = await _context.RefreshTokens
            .AsTracking()
            .Where(t => t.UserId == userId && t.RevokedAt == null && !t.DelFlg)
            .ToListAsync();

        foreach (var token in tokens)
        {
            token.RevokedAt = now;
        }

        await _context.SaveChangesAsync();
    }
}
