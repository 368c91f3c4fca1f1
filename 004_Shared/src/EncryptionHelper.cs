using System.Security.Cryptography;
using System.Text;

namespace Shared
{
    /// <summary>
    /// AES-256-CBC for request and response bodies when CustomSettingModel.EnableEncryption is on.
    /// The cipher text is base64 of a random IV followed by the encrypted UTF-8 text.
    /// </summary>
    public static class EncryptionHelper
    {
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("SmartLedger.Body.Encryption"));

        public static string Encrypt(string plainText)
        {
            using var aes = Aes.Create();
            aes.Key = Key;
            aes.GenerateIV();
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
            return Convert.ToBase64String([.. aes.IV, .. cipher]);
        }

        public static string Decrypt(string cipherText)
        {
            var bytes = Convert.FromBase64String(cipherText);
            using var aes = Aes.Create();
            aes.Key = Key;
            var iv = bytes[..16];
            return Encoding.UTF8.GetString(aes.DecryptCbc(bytes[16..], iv));
        }
    }
}
