namespace Shared
{
    /// <summary>
    /// Settings shared by the API and the desktop ("CustomSetting" on the API, custom-setting-{stage}.json on the desktop).
    /// </summary>
    public class CustomSettingModel
    {
        public bool EnableEncryption { get; set; }
        public string AppVersion { get; set; } = string.Empty;
        public string ApiBaseUrl { get; set; } = string.Empty;
        public string DefaultLanguage { get; set; } = string.Empty;
    }

    /// <summary>
    /// JWT and sign-in settings, read from the "Auth" section. SigningKey is base64 of at least 32 bytes.
    /// </summary>
    public class AuthSettingModel
    {
        public string Issuer { get; set; } = string.Empty;
        public string Audience { get; set; } = string.Empty;
        public string SigningKey { get; set; } = string.Empty;
        public int AccessTokenMinutes { get; set; }
        public int RefreshTokenDays { get; set; }
        public int MaxFailedLoginAttempts { get; set; }
        public int LockoutMinutes { get; set; }
    }
}
