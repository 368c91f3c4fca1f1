/*
 * Holds the current session in process-wide static state and writes only the refresh token to
 * disk. Apply copies a login response into the properties and saves the refresh token, encrypted
 * with Windows DPAPI for the current user. Clear resets every property and deletes that file, and
 * EndSession also raises SessionEnded. LoadSavedRefreshToken reads the file back, and any read or
 * decrypt failure deletes the file and returns null.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Domain.Features.AuthFeatures;
using Microsoft.AspNetCore.Components.Authorization;

namespace SmartLedgerAPP.Features.Auth;

public static class TokenStore
{
    /// <summary>
    /// Lives under the per-user local application data folder, which fits the CurrentUser
    /// protection scope used when encrypting.
    /// </summary>
    private static readonly string SessionFilePath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "SmartLedgerAPP",
        "session.dat");

    public static string? Token { get; set; }
    public static string? RefreshToken { get; private set; }
    public static long UserId { get; set; }
    public static string Username { get; set; } = string.Empty;
    public static string DisplayName { get; set; } = string.Empty;
    public static string Position { get; set; } = string.Empty;
    public static string ProfileImagePath { get; set; } = string.Empty;
    /// <summary>
    /// Only the access token decides this, so a leftover username or refresh token does not count
    /// as signed in.
    /// </summary>
    public static bool IsAuthenticated => !string.IsNullOrWhiteSpace(Token);
    public static event Action? SessionEnded;

    public static void Apply(LoginResponseModel result)
    {
        Token = result.Token;
        RefreshToken = result.RefreshToken;
        UserId = result.UserId;
        Username = result.Username;
        // A blank Name falls back to the username, and a blank Position falls back to "ADMIN".
        DisplayName = string.IsNullOrWhiteSpace(result.Name) ? result.Username : result.Name;
        Position = string.IsNullOrWhiteSpace(result.Position) ? "ADMIN" : result.Position;
        ProfileImagePath = result.ProfileImagePath;
        SaveRefreshToken(result.RefreshToken);
    }

    public static void Clear()
    {
        Token = null;
        RefreshToken = null;
        UserId = 0;
        Username = string.Empty;
        DisplayName = string.Empty;
        Position = string.Empty;
        ProfileImagePath = string.Empty;
        DeleteSavedRefreshToken();
    }

    public static void EndSession()
    {
        Clear();
        // Clear runs first, so handlers of SessionEnded see an already emptied store and no saved
        // file.
        SessionEnded?.Invoke();
    }

    public static string? LoadSavedRefreshToken()
    {
        try
        {
            // ProtectedData is Windows-only, so other platforms never load a persisted token.
            if (!OperatingSystem.IsWindows() || !File.Exists(SessionFilePath))
            {
                return null;
            }

            var encryptedBytes = File.ReadAllBytes(SessionFilePath);
            var decryptedBytes = ProtectedData.Unprotect(
                encryptedBytes,
                optionalEntropy: null,
                scope: DataProtectionScope.CurrentUser);

            return Encoding.UTF8.GetString(decryptedBytes);
        }
        catch
        {
            // A corrupt file, or one encrypted under another user, fails Unprotect; deleting it
            // stops the same failure on every later load.
            DeleteSavedRefreshToken();
            return null;
        }
    }

    private static void SaveRefreshToken(string? refreshToken)
    {
        try
        {
            // A blank token writes nothing, which leaves any earlier session file in place.
            if (!OperatingSystem.IsWindows() || string.IsNullOrWhiteSpace(refreshToken))
            {
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(SessionFilePath)!);

            var plainBytes = Encoding.UTF8.GetBytes(refreshToken);
            var encryptedBytes = ProtectedData.Protect(
                plainBytes,
                optionalEntropy: null,
                scope: DataProtectionScope.CurrentUser);

            File.WriteAllBytes(SessionFilePath, encryptedBytes);
        }
        catch
        {
            // Session persistence should never block authentication.
        }
    }

    private static void DeleteSavedRefreshToken()
    {
        try
        {
            if (File.Exists(SessionFilePath))
            {
                File.Delete(SessionFilePath);
            }
        }
        catch
        {
            // Ignore local storage cleanup errors.
        }
    }
}
