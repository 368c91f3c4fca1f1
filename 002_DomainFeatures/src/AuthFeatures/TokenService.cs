/*
 * Creates signed JWT access tokens and random refresh tokens from AuthSettingModel options. The
 * constructor decodes the base64 signing key once, rejects keys under 32 bytes, and keeps
 * HMAC-SHA256 credentials that every access token reuses. CreateRefreshToken returns the raw token
 * together with its HashRefreshToken digest, so a caller can keep the digest and hand out the raw
 * value.
 */
using Database.AppDbContextModels;
using Microsoft.Extensions.Options;
using Shared;
using static Shared.DevCode;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace Domain.Features.AuthFeatures;

public class TokenService : ITokenService
{
    private readonly AuthSettingModel _setting;
    private readonly SigningCredentials _signingCredentials;

    public TokenService(IOptions<AuthSettingModel> setting)
    {
        _setting = setting.Value;

        // FromBase64String throws on malformed text, and the 32-byte floor matches the 256-bit
        // output size of HMAC-SHA256.
        var keyBytes = Convert.FromBase64String(_setting.SigningKey);
        if (keyBytes.Length < 32)
        {
            throw new InvalidOperationException("Auth:SigningKey must be at least 32 bytes (base64).");
        }

        _signingCredentials = new SigningCredentials(new SymmetricSecurityKey(keyBytes), SecurityAlgorithms.HmacSha256);
    }

    public AccessTokenModel CreateAccessToken(Database.AppDbContextModels.User user)
    {
        var now = DateTime.UtcNow;
        // The token's exp claim uses this UTC value, but the returned ExpiresAt below is computed
        // separately from CurrentMyanmarDateTime.
        var expiresAt = now.AddMinutes(_setting.AccessTokenMinutes);
        var tokenDescriptor = new SecurityTokenDescriptor
        {
            Issuer = _setting.Issuer,
            Audience = _setting.Audience,
            IssuedAt = now,
            NotBefore = now,
            Expires = expiresAt,
            SigningCredentials = _signingCredentials,
            Claims = new Dictionary<string, object>
            {
                ["sub"] = user.Id.ToString(),
                ["jti"] = Guid.NewGuid().ToString(),
                ["UserId"] = user.Id.ToString(),
                ["UserName"] = user.Username,
            }
        };

        var handler = new JsonWebTokenHandler();
        var token = handler.CreateToken(tokenDescriptor);
        return new AccessTokenModel
        {
            Token = token,
            ExpiresAt = CurrentMyanmarDateTime.AddMinutes(_setting.AccessTokenMinutes),
        };
    }

    public RefreshTokenModel CreateRefreshToken()
    {
        // 32 bytes from the cryptographic RNG are base64url-encoded without padding, which gives a
        // 43-character token.
        var rawToken = Base64UrlEncoder.Encode(RandomNumberGenerator.GetBytes(32));
        return new RefreshTokenModel
        {
            RawToken = rawToken,
            TokenHash = HashRefreshToken(rawToken),
            ExpiresAt = CurrentMyanmarDateTime.AddDays(_setting.RefreshTokenDays),
        };
    }

    public string HashRefreshToken(string rawToken)
    {
        // Deterministic: the same raw token always yields the same 64-character lowercase hex
        // digest, so a token presented later can be compared with an earlier digest.
        var hashBytes = SHA256.HashData(Encoding.UTF8.GetBytes(rawToken));
        return Convert.ToHexString(hashBytes).ToLowerInvariant();
    }

    /// <summary>
    /// A fixed settings instance with 15-minute access tokens, 7-day refresh tokens, 5 as
    /// MaxFailedLoginAttempts and a 15-minute lockout.
    /// </summary>
    public static readonly AuthSettingModel TempAuthSetting = new()
    {
        Issuer = "SmartLedgerAPI",
        Audience = "SmartLedgerAPP",
        SigningKey = "<base64-signing-key-placeholder>",
        AccessTokenMinutes = 15,
        RefreshTokenDays = 7,
        MaxFailedLoginAttempts = 5,
        LockoutMinutes = 15,
    };
}
