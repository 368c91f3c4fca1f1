/*
 * String constants that name two rate-limit policies, one for login and one for refresh.
 */
namespace Domain.Features.AuthFeatures;

public static class AuthRateLimitPolicy
{
    public const string Login = "auth-login";

    public const string Refresh = "auth-refresh";
}
