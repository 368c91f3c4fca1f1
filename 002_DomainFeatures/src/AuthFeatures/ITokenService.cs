/*
 * Defines token creation and refresh-token hashing, which the auth service relies on to issue,
 * rotate and find tokens.
 */
using Database.AppDbContextModels;

namespace Domain.Features.AuthFeatures;

public interface ITokenService
{
    AccessTokenModel CreateAccessToken(User user);

    RefreshTokenModel CreateRefreshToken();

    string HashRefreshToken(string rawToken);
}
