using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.RateLimiting;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;

namespace Domain.Features.AuthFeatures;

/// <summary>
/// All three actions allow anonymous callers, since a client refreshing or logging out may hold no
/// valid access token. Each result is handed to Execute to build the response.
/// </summary>
public class AuthController : BaseController
{
    private readonly IAuthService _authService;

    public AuthController(IOptionsMonitor<CustomSettingModel> setting, IAuthService authService) : base(setting)
    {
        _authService = authService;
    }

    /// <summary>
    /// Validates username and password, then issues an access token and a refresh token.
    /// </summary>
    [AllowAnonymous]
    [EnableRateLimiting("auth-login")]
    [HttpPost("Login")]
    public async Task<IActionResult> LoginAsync([FromBody] object request)
    {
        var requestModel = GetData<LoginRequestModel>();
        var result = await _authService.LoginAsync(requestModel);
        return Execute(result);
    }

    /// <summary>
    /// Exchanges a valid refresh token for a new access token and a rotated refresh token.
    /// </summary>
    [AllowAnonymous]
    [EnableRateLimiting("auth-refresh")]
    [HttpPost("Refresh")]
    public async Task<IActionResult> RefreshAsync([FromBody] object request)
    {
        var requestModel = GetData<RefreshTokenRequestModel>();
        var result = await _authService.RefreshAsync(requestModel);
        return Execute(result);
    }

    /// <summary>
    /// Revokes the current refresh token. Repeated calls return success.
    /// </summary>
    [AllowAnonymous]
    [HttpPost("Logout")]
    public async Task<IActionResult> LogoutAsync([FromBody] object request)
    {
        // Logout has no rate limit policy. The service answers success even for a blank, unknown
        // or already revoked token.
        var requestModel = GetData<LogoutRequestModel>();
        var result = await _authService.LogoutAsync(requestModel);
        return Execute(result);
    }
}
