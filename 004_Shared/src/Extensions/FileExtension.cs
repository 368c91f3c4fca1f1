/*
 * Helpers for uploads and for sending files back: they rename uploaded files to unique,
 * filesystem-safe names, check base64 payloads and allowed extensions, and turn a file on disk
 * into a base64 data URI. ToDataUri chains the existence check, GetMimeType and ToBase64, and
 * catches any failure so callers get an empty string instead of an exception.
 */
using Microsoft.AspNetCore.Http;
using Shared.ResponseResources;
using System.Text.RegularExpressions;

namespace Shared.Extensions
{
    public static class FileExtension
    {
        #region File Upload
        // Modify uploaded file name
        public static string? GenerateUniqueFileName(this string originalFileName)
        {
            if (originalFileName == null)
                return null;

            // Replace Special Characters that does not allowed by filesystem
            string safeFileName = Regex.Replace(originalFileName, @"[^a-zA-Z0-9_.-]", "_");
            // The new ULID prefix keeps two uploads with the same name from colliding.
            string uniqueId = Ulid.NewUlid().ToString();

            return $"{uniqueId}_{safeFileName}";
        }

        // Check whether the string holds base64 data
        public static bool IsBase64Data(this string base64String)
        {
            if (string.IsNullOrWhiteSpace(base64String))
                return false;

            // Drops a data URI header such as "data:image/png;base64," by keeping only the text
            // after the first comma.
            if (base64String.Contains(","))
                base64String = base64String.Substring(base64String.IndexOf(",") + 1);

            // The regex cheaply rejects stray characters and more than two trailing pads, while
            // the decode below still catches wrong lengths and misplaced padding.
            if (!Regex.IsMatch(base64String, @"^[a-zA-Z0-9\+/]*={0,2}$"))
                return false;

            try
            {
                Convert.FromBase64String(base64String);
                return true;
            }
            catch
            {
                return false;
            }
        }

        // Modify to allow specific extension
        public static bool IsValidExtension(this string extension)
        {
            List<string> allowedExtensions = [
                ".jpg", ".jpeg", ".png", ".gif",
                ".pdf", ".txt", ".docx",  ".dotx", ".doc", ".dot",
                ".xlsx",  ".xlsm", ".xltx", ".xls", ".xlt",
                ".pptx", ".ppsx", ".potx"
            ];

            // Matching is exact and case-sensitive and needs the leading dot, so ".JPG" or "jpg"
            // fail.
            return allowedExtensions.Contains(extension);
        }
        #endregion


        #region File Preview or Download

        // Convert file path to base64
        public static string ToBase64(this string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                throw new ArgumentException("File path cannot be null or empty.", nameof(filePath));

            if (!File.Exists(filePath))
                throw new FileNotFoundException("File not found.", filePath);

            byte[] fileBytes = File.ReadAllBytes(filePath);
            return Convert.ToBase64String(fileBytes);
        }

        // Convert path to base64 URI
        public static string ToDataUri(this string filePath)
        {
            try
            {
                // Null or blank input is passed back unchanged rather than treated as an error.
                if (string.IsNullOrWhiteSpace(filePath))
                    return filePath;

                if (!File.Exists(filePath))
                    throw new FileNotFoundException("File not found.", filePath);

                string mimeType = GetMimeType(filePath);
                string base64String = ToBase64(filePath);
                return $"data:{mimeType};base64,{base64String}";
            }
            catch (Exception)
            {
                // Any failure, including a missing or unreadable file, yields an empty string.
                return string.Empty;
            }
        }

        // Find MIME Type
        public static string GetMimeType(string filePath)
        {
            // Lower-casing lets ".PDF" match, and extensions not listed fall to
            // application/octet-stream.
            string extension = Path.GetExtension(filePath).ToLowerInvariant();

            return extension switch
            {
                ".jpg" or ".jpeg" => "image/jpeg",
                ".png" => "image/png",
                ".gif" => "image/gif",
                ".bmp" => "image/bmp",
                ".svg" => "image/svg+xml",
                ".pdf" => "application/pdf",
                ".txt" => "text/plain",
                ".doc" or ".docx" => "application/msword",
                ".xls" or ".xlsx" => "application/vnd.ms-excel",
                ".ppt" or ".pptx" => "application/vnd.ms-powerpoint",
                _ => "application/octet-stream",
            };
        }
        #endregion
    }
}
