/*
 * Authenticates users and manages their refresh-token rows: login issues a token pair, refresh
 * swaps the refresh token for a new one, and logout revokes it. All three methods load tracked
 * entities through the shared AppDbContext and save their changes with SaveChangesAsync before
 * they return a Result. Refresh tokens are looked up only by the hash that ITokenService produces.
 * NewRefreshTokenRow and ToResponse are shared by login and refresh, so both build token rows and
 * responses the same way. Failed logins update a counter and a lockout time on the User row, and a
 * rotated token records the hash of the token that replaced it, which lets a replayed old token be
 * told apart from one ended by logout.
 */
using Database.AppDbContextModels;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Shared;

namespace Domain.Features.AuthFeatures;

public partial class AuthService : IAuthService
{
    /// <summary>
    /// Shared by the unknown-user, locked-account and wrong-password branches, so these three
    /// failures look the same to the caller.
    /// </summary>
    private const string InvalidLoginMessage = "Invalid username or password.";
    /// <summary>
    /// Every refresh failure returns this same message, whether the token is unknown, revoked or
    /// expired, or its user is deleted or inactive.
    /// </summary>
    private const string SessionExpiredMessage = "Session expired. Please log in again.";

    // Hash a random value on unknown usernames so response time does not reveal whether the username exists.
    private static readonly Lazy<string> DummyPasswordHash = new(
        () => BCrypt.Net.BCrypt.HashPassword(Guid.NewGuid().ToString()));

    private readonly AppDbContext _context;
    private readonly ITokenService _tokenService;
    /// <summary>
    /// Captured once from IOptions in the constructor; MaxFailedLoginAttempts and LockoutMinutes
    /// are read from this copy.
    /// </summary>
    private readonly AuthSettingModel _setting;
    /// <summary>
    /// Used only to read the remote IP when a refresh-token row is built; when there is no
    /// HttpContext, CreatedByIp stays null.
    /// </summary>
    private readonly IHttpContextAccessor _httpContextAccessor;

    public AuthService(
        AppDbContext context,
        ITokenService tokenService,
        IOptions<AuthSettingModel> setting,
        IHttpContextAccessor httpContextAccessor)
    {
        _context = context;
        _tokenService = tokenService;
        _setting = setting.Value;
        _httpContextAccessor = httpContextAccessor;
    }

    /// <summary>
    /// The order of checks matters. The lockout check runs before the password check, so attempts
    /// made during a lockout never change FailedLoginCount. The active flag is checked only after a
    /// correct password, so a deactivated user still has the counter reset and any hash upgrade
    /// saved.
    /// </summary>
    public async Task<Result<LoginResponseModel>> LoginAsync(LoginRequestModel request)
    {
        if (string.IsNullOrWhiteSpace(request.Username) || string.IsNullOrWhiteSpace(request.Password))
        {
            return Result<LoginResponseModel>.ValidationError("Username and password are required.");
        }

        // Tracking is needed because the counter, lockout and hash fields on this entity are
        // changed and saved below; a row with DelFlg set is treated as an unknown user.
        var user = await _context.Users
            .AsTracking()
            .FirstOrDefaultAsync(u => u.Username == request.Username && !u.DelFlg);

        if (user is null)
        {
            // Burn the same BCrypt cost as a real check so unknown usernames are not detectable by timing.
            BCrypt.Net.BCrypt.Verify(request.Password, DummyPasswordHash.Value, enhancedEntropy: false);
            return Result<LoginResponseModel>.BadRequestError(InvalidLoginMessage);
        }

        // Server-set lockout cannot be bypassed by a client that rotates its IP or clears cookies.
        var now = DevCode.CurrentMyanmarDateTime;
        // A lockout time that has already passed is left in place here; only the next successful
        // login clears it.
        if (user.LockoutUntil is not null && user.LockoutUntil > now)
        {
            // Same cost and message as an unknown username, so a locked account is not distinguishable.
            BCrypt.Net.BCrypt.Verify(request.Password, DummyPasswordHash.Value, enhancedEntropy: false);
            return Result<LoginResponseModel>.BadRequestError(InvalidLoginMessage);
        }

        // Never reveal whether the username exists: both branches return the same message.
        if (!VerifyPassword(request.Password, user.PasswordHash))
        {
            user.FailedLoginCount++;
            // Example: with MaxFailedLoginAttempts 5 and LockoutMinutes 15, the fifth wrong
            // password sets LockoutUntil to now plus 15 minutes and resets the counter to 0, so
            // the user gets five more attempts once the lockout ends.
            if (user.FailedLoginCount >= _setting.MaxFailedLoginAttempts)
            {
                user.LockoutUntil = now.AddMinutes(_setting.LockoutMinutes);
                user.FailedLoginCount = 0;
            }

            // The counter is saved even though the login fails; without this save, failures would
            // not add up across requests.
            await _context.SaveChangesAsync();
            return Result<LoginResponseModel>.BadRequestError(InvalidLoginMessage);
        }

        // A correct password clears both lockout fields; they are saved together with any hash
        // upgrade and the new token row.
        user.FailedLoginCount = 0;
        user.LockoutUntil = null;

        // Passwords stored as legacy plaintext are upgraded to BCrypt on the next successful login.
        if (!IsBCryptHash(user.PasswordHash))
        {
            // The new hash is built from the password that was just verified, so it matches what
            // the user typed.
            user.PasswordHash = BCrypt.Net.BCrypt.HashPassword(request.Password);
        }

        if (user.IsActive == false)
        {
            // The reset counter and any upgraded hash are saved before the login is refused, but
            // no refresh token is created for a deactivated account.
            await _context.SaveChangesAsync();
            return Result<LoginResponseModel>.BadRequestError("Account is deactivated.");
        }

        var refreshToken = _tokenService.CreateRefreshToken();
        // The row holds only the token hash; the raw value goes back to the client through
        // ToResponse.
        _context.RefreshTokens.Add(NewRefreshTokenRow(user.Id, refreshToken, request.DeviceName));
        await _context.SaveChangesAsync();

        return Result<LoginResponseModel>.Success(ToResponse(user, refreshToken), "Login successful.");
    }

    /// <summary>
    /// Checks run in this order: unknown token, revoked token, expired token, then the user's
    /// state. Each failure returns SessionExpiredMessage.
    /// </summary>
    public async Task<Result<LoginResponseModel>> RefreshAsync(RefreshTokenRequestModel request)
    {
        if (string.IsNullOrWhiteSpace(request.RefreshToken))
        {
            return Result<LoginResponseModel>.ValidationError("Refresh token is required.");
        }

        // Lookup is by hash because the raw token is never stored, so the same HashRefreshToken
        // used when the token was created must be applied here.
        var tokenHash = _tokenService.HashRefreshToken(request.RefreshToken);
        var stored = await _context.RefreshTokens
            .AsTracking()
            .FirstOrDefaultAsync(t => t.TokenHash == tokenHash && !t.DelFlg);

        if (stored is null)
        {
            return Result<LoginResponseModel>.UnauthorizedError(SessionExpiredMessage);
        }

        var now = DevCode.CurrentMyanmarDateTime;

        // Replaying a token that was already rotated away is the theft signal: revoke the whole family.
        if (stored.RevokedAt is not null)
        {
            // A revoked row with no successor hash was ended by logout or by a failed user check,
            // so it is refused without touching other tokens. A row with a successor hash was
            // rotated away, so its reuse is treated as a replay.
            if (stored.ReplacedByTokenHash is not null)
            {
                await RevokeAllRefreshTokensAsync(stored.UserId, now);
            }

            return Result<LoginResponseModel>.UnauthorizedError(SessionExpiredMessage);
        }

        // A token whose expiry equals the current time counts as expired.
        if (stored.ExpiresAt <= now)
        {
            return Result<LoginResponseModel>.UnauthorizedError(SessionExpiredMessage);
        }

        var user = await _context.Users.FirstOrDefaultAsync(u => u.Id == stored.UserId && !u.DelFlg);
        if (user is null || user.IsActive == false)
        {
            // The token of a deleted or inactive user is revoked and saved, so later attempts fail
            // at the revoked check without revoking the user's other tokens.
            stored.RevokedAt = now;
            await _context.SaveChangesAsync();
            return Result<LoginResponseModel>.UnauthorizedError(SessionExpiredMessage);
        }

        // Rotate: every successful refresh issues a new refresh token and invalidates the old one.
        var refreshToken = _tokenService.CreateRefreshToken();
        // Revoking the old row, linking it to the new hash and inserting the new row all go into
        // one SaveChangesAsync. The device name is carried over from the old row.
        stored.RevokedAt = now;
        stored.ReplacedByTokenHash = refreshToken.TokenHash;
        _context.RefreshTokens.Add(NewRefreshTokenRow(user.Id, refreshToken, stored.DeviceName));
        await _context.SaveChangesAsync();

        return Result<LoginResponseModel>.Success(ToResponse(user, refreshToken), "Success");
    }

    /// <summary>
    /// Unknown, deleted and already revoked tokens all lead to the same success result, so the
    /// caller cannot learn whether a token was valid.
    /// </summary>
    public async Task<Result<bool>> LogoutAsync(LogoutRequestModel request)
    {
        // Logging out twice in a row must still return success, so a missing token is not an error.
        if (string.IsNullOrWhiteSpace(request.RefreshToken))
        {
            return Result<bool>.Success(true, "Logged out.");
        }

        var tokenHash = _tokenService.HashRefreshToken(request.RefreshToken);
        var stored = await _context.RefreshTokens
            .AsTracking()
            .FirstOrDefaultAsync(t => t.TokenHash == tokenHash && !t.DelFlg);

        // ReplacedByTokenHash stays null here, which the refresh path reads as a logout rather
        // than a rotation.
        if (stored is not null && stored.RevokedAt is null)
        {
            stored.RevokedAt = DevCode.CurrentMyanmarDateTime;
            await _context.SaveChangesAsync();
        }

        return Result<bool>.Success(true, "Logged out.");
    }

    /// <summary>
    /// An IP longer than 45 characters is stored as null rather than cut short. The device name is
    /// trimmed, a blank name becomes null, and a 150-character name keeps its first 100 characters.
    /// </summary>
    private RefreshToken NewRefreshTokenRow(int userId, RefreshTokenModel refreshToken, string? deviceName)
    {
        var remoteIpAddress = _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString();
        var device = deviceName?.Trim();

        return new RefreshToken
        {
            UserId = userId,
            TokenHash = refreshToken.TokenHash,
            ExpiresAt = refreshToken.ExpiresAt,
            CreatedByIp = remoteIpAddress is not null && remoteIpAddress.Length <= 45 ? remoteIpAddress : null,
            DeviceName = string.IsNullOrEmpty(device) ? null : (device.Length > 100 ? device[..100] : device),
            DelFlg = false
        };
    }

    /// <summary>
    /// Creates a new access token on every call. A blank Name falls back to Username, a null
    /// Position to ADMIN, and a null image path to an empty string.
    /// </summary>
    private LoginResponseModel ToResponse(User user, RefreshTokenModel refreshToken)
    {
        var accessToken = _tokenService.CreateAccessToken(user);

        return new LoginResponseModel
        {
            UserId = user.Id,
            Username = user.Username,
            Name = string.IsNullOrWhiteSpace(user.Name) ? user.Username : user.Name,
            Position = user.Position ?? "ADMIN",
            ProfileImagePath = user.ProfileImagePath ?? string.Empty,
            Token = accessToken.Token,
            TokenExpiresAt = accessToken.ExpiresAt,
            RefreshToken = refreshToken.RawToken,
            RefreshTokenExpiresAt = refreshToken.ExpiresAt
        };
    }

    /// <summary>
    /// Any value starting with $2 is treated as a BCrypt hash, which covers the $2a, $2b and $2y
    /// forms; anything else is handled as legacy plaintext.
    /// </summary>
    private static bool IsBCryptHash(string storedPassword)
    {
        return storedPassword.StartsWith("$2", StringComparison.Ordinal);
    }

    /// <summary>
    /// A blank stored value never matches, not even a blank password. BCrypt values are checked
    /// with BCrypt, and any other value by exact ordinal string equality.
    /// </summary>
    private static bool VerifyPassword(string password, string storedPassword)
    {
        if (string.IsNullOrWhiteSpace(storedPassword)) return false;

        // Accounts created before BCrypt was introduced still hold plaintext passwords; upgrade on first login.
        if (IsBCryptHash(storedPassword))
        {
            return BCrypt.Net.BCrypt.Verify(password, storedPassword, enhancedEntropy: false);
        }

        return storedPassword == password;
    }
}
