/*
 * Request bodies for the three auth endpoints. The refresh and logout models carry only the raw
 * refresh token, and a blank token is handled by the service rather than by validation attributes.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.AuthFeatures;

public class LoginRequestModel
{
    [Required(ErrorMessage = "Username is required.")]
    public string Username { get; set; } = string.Empty;

    [Required(ErrorMessage = "Password is required.")]
    public string Password { get; set; } = string.Empty;

    /// <summary>
    /// Optional device label stored with the issued refresh token.
    /// </summary>
    public string? DeviceName { get; set; }
}

public class RefreshTokenRequestModel
{
    public string RefreshToken { get; set; } = string.Empty;
}

public class LogoutRequestModel
{
    public string RefreshToken { get; set; } = string.Empty;
}
