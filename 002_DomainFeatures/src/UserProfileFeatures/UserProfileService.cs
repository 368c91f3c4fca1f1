/*
 * Reads and updates a user's profile in AppDbContext, checks and re-hashes passwords with BCrypt,
 * and stores profile images on disk. Uploads and image lookups both use
 * GetProfileImagePathSettings, so the relative path saved on the user maps back to the same folder
 * when GetProfileImageFileAsync resolves it. Updates load the user through GetTrackedUserAsync, so
 * changes to the loaded entity are saved. Both lookup helpers filter out users with DelFlg set,
 * which then count as not found. Each Result-returning method maps the user through ToResponse on
 * success.
 */
using Database.AppDbContextModels;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Models;
using Shared.Extensions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using BCrypt.Net;

namespace Domain.Features.UserProfileFeatures;

public class UserProfileService : IUserProfileService
{
    /// <summary>
    /// Matching ignores case, so ".PNG" and ".Jpg" pass; a file name with no extension gives an
    /// empty string and is rejected.
    /// </summary>
    private static readonly HashSet<string> AllowedImageExtensions = new(StringComparer.OrdinalIgnoreCase)
    {
        ".png",
        ".jpg",
        ".jpeg"
    };

    private readonly AppDbContext _context;
    private readonly IConfiguration _configuration;

    public UserProfileService(AppDbContext context, IConfiguration configuration)
    {
        _context = context;
        _configuration = configuration;
    }

    public async Task<Result<UserProfileResponseModel>> GetProfileAsync(long userId)
    {
        var user = await GetUserAsync(userId);
        if (user is null)
        {
            return Result<UserProfileResponseModel>.NotFoundError(OtherExtensions.Format("{0} is not found.", "User"), null);
        }

        return Result<UserProfileResponseModel>.Success(ToResponse(user), "Success");
    }

    public async Task<Result<UserProfileResponseModel>> UpdateProfileAsync(UpdateProfileRequestModel request)
    {
        var user = await GetTrackedUserAsync(request.UserId);
        if (user is null)
        {
            return Result<UserProfileResponseModel>.NotFoundError(OtherExtensions.Format("{0} is not found.", "User"), null);
        }

        // Each text field is trimmed and overwritten, so sending an empty string clears it.
        user.Name = request.Name.Trim();
        user.Position = request.Position.Trim();
        user.Email = request.Email.Trim();
        user.Phone = request.Phone.Trim();
        user.Address = request.Address.Trim();

        // A blank path keeps the current image, so a profile edit does not drop an uploaded
        // picture.
        if (!string.IsNullOrWhiteSpace(request.ProfileImagePath))
        {
            user.ProfileImagePath = request.ProfileImagePath.Trim();
        }

        _context.Users.Update(user);
        await _context.SaveChangesAsync();

        return Result<UserProfileResponseModel>.Success(ToResponse(user), "Success");
    }

    public async Task<Result<UserProfileResponseModel>> UploadProfileImageAsync(long userId, IFormFile imageFile)
    {
        var user = await GetTrackedUserAsync(userId);
        if (user is null)
        {
            return Result<UserProfileResponseModel>.NotFoundError(OtherExtensions.Format("{0} is not found.", "User"), null);
        }

        // The checks run in order (user exists, file not empty, extension allowed), and nothing is
        // written to disk until all three pass.
        if (imageFile.Length <= 0)
        {
            return Result<UserProfileResponseModel>.BadRequestError("ပုံဖိုင် ရွေးချယ်ရန် လိုအပ်ပါသည်။", null);
        }

        var extension = Path.GetExtension(imageFile.FileName);
        if (!AllowedImageExtensions.Contains(extension))
        {
            return Result<UserProfileResponseModel>.BadRequestError(
                "Profile ပုံသည် .png, .jpg, .jpeg ဖိုင်အမျိုးအစား ဖြစ်ရပါမည်။",
                null);
        }

        var (rootFolder, imageFolderPath) = GetProfileImagePathSettings();

        Directory.CreateDirectory(rootFolder);

        // For user 7 uploading "Photo.JPG", the name becomes user_7_<yyyyMMddHHmmss>.jpg, with the
        // extension lowercased and the timestamp taken from DevCode.CurrentMyanmarDateTime.
        var fileName = $"user_{user.Id}_{DevCode.CurrentMyanmarDateTime:yyyyMMddHHmmss}{extension.ToLowerInvariant()}";
        var physicalPath = Path.Combine(rootFolder, fileName);
        // Backslashes become forward slashes, so the stored path is URL-style on any OS; with
        // ImageFolder "Images" it reads Images/UserProfile/user_7_<timestamp>.jpg.
        var relativePath = Path.Combine(imageFolderPath, fileName).Replace('\\', '/');

        await using (var stream = File.Create(physicalPath))
        {
            await imageFile.CopyToAsync(stream);
        }

        user.ProfileImagePath = relativePath;
        _context.Users.Update(user);
        await _context.SaveChangesAsync();

        return Result<UserProfileResponseModel>.Success(ToResponse(user), "Success");
    }

    public Task<(string PhysicalPath, string ContentType)?> GetProfileImageFileAsync(string relativePath)
    {
        // Returns null for a blank path, a disallowed extension, a resolved path outside the image
        // root, or a missing file. The work is synchronous and is returned as completed tasks.
        if (string.IsNullOrWhiteSpace(relativePath))
        {
            return Task.FromResult<(string PhysicalPath, string ContentType)?>(null);
        }

        var normalizedPath = relativePath.Replace('\\', '/').TrimStart('/');
        var extension = Path.GetExtension(normalizedPath);
        if (!AllowedImageExtensions.Contains(extension))
        {
            return Task.FromResult<(string PhysicalPath, string ContentType)?>(null);
        }

        var (rootFolder, imageFolderPath) = GetProfileImagePathSettings();
        // Adding a separator to the full root path makes the later prefix check require the whole
        // folder name, so a sibling folder such as UserProfileX does not match UserProfile.
        var rootFullPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(rootFolder)) + Path.DirectorySeparatorChar;
        var relativeFileName = normalizedPath;

        var imagePathPrefix = imageFolderPath.Replace('\\', '/').Trim('/');
        // Strips the stored folder prefix, turning Images/UserProfile/user_7_x.png into
        // user_7_x.png, because the physical root already ends in that folder; a bare file name is
        // used as is.
        if (relativeFileName.StartsWith(imagePathPrefix + "/", StringComparison.OrdinalIgnoreCase))
        {
            relativeFileName = relativeFileName[(imagePathPrefix.Length + 1)..];
        }

        // GetFullPath collapses ".." segments, so Images/UserProfile/../../x.png resolves above
        // the root and fails the prefix check.
        var physicalPath = Path.GetFullPath(Path.Combine(rootFullPath, relativeFileName));
        if (!physicalPath.StartsWith(rootFullPath, StringComparison.OrdinalIgnoreCase) || !File.Exists(physicalPath))
        {
            return Task.FromResult<(string PhysicalPath, string ContentType)?>(null);
        }

        return Task.FromResult<(string PhysicalPath, string ContentType)?>((physicalPath, GetImageContentType(extension)));
    }

    public async Task<Result<UserProfileResponseModel>> UpdatePasswordAsync(UpdatePasswordRequestModel request)
    {
        var user = await GetTrackedUserAsync(request.UserId);
        if (user is null)
        {
            return Result<UserProfileResponseModel>.NotFoundError("User is not found.", new UserProfileResponseModel());
        }

        // The confirmation match is checked before the current password, so a mismatch is reported
        // even when the current password is also wrong; errors here carry an empty model rather
        // than null.
        if (request.NewPassword != request.ConfirmNewPassword)
        {
            return Result<UserProfileResponseModel>.BadRequestError("New password and confirm password do not match.", new UserProfileResponseModel());
        }

        if (!VerifyPassword(request.CurrentPassword, user.PasswordHash))
        {
            return Result<UserProfileResponseModel>.BadRequestError("Current password is incorrect.", new UserProfileResponseModel());
        }

        user.PasswordHash = BCrypt.Net.BCrypt.HashPassword(request.NewPassword);
        _context.Users.Update(user);
        await _context.SaveChangesAsync();

        return Result<UserProfileResponseModel>.Success(ToResponse(user), "Success");
    }

    private Task<User?> GetUserAsync(long userId)
    {
        // The checked cast throws OverflowException for ids outside the int range, such as
        // 3000000000, instead of wrapping.
        var id = checked((int)userId);
        return _context.Users.FirstOrDefaultAsync(x => x.Id == id && !x.DelFlg);
    }

    private Task<User?> GetTrackedUserAsync(long userId)
    {
        var id = checked((int)userId);
        return _context.Users.AsTracking().FirstOrDefaultAsync(x => x.Id == id && !x.DelFlg);
    }

    private (string RootFolder, string ImageFolderPath) GetProfileImagePathSettings()
    {
        // A missing or blank RootFolder falls back to a per-OS default, and ImageFolder falls back
        // to "Images". On Linux with neither setting, the absolute folder is
        // /home/appuser/user-profile/Images/UserProfile and the relative one is
        // Images/UserProfile.
        var rootFolder = _configuration["RootFolder"];
        var imageFolder = _configuration["ImageFolder"];

        if (string.IsNullOrWhiteSpace(rootFolder))
        {
            rootFolder = OperatingSystem.IsLinux() ? "/home/appuser/user-profile/" : "App_Data/UserProfileImages/";
        }

        if (string.IsNullOrWhiteSpace(imageFolder))
        {
            imageFolder = "Images";
        }

        var absoluteFolder = Path.Combine(rootFolder, imageFolder, "UserProfile");
        var relativeFolder = Path.Combine(imageFolder, "UserProfile");

        // The first value is the physical storage folder and the second is the prefix saved on the
        // user record; a relative root resolves against the process's current directory.
        return (absoluteFolder, relativeFolder);
    }

    private static string GetImageContentType(string extension)
    {
        return extension.ToLowerInvariant() switch
        {
            ".png" => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            _ => "application/octet-stream"
        };
    }

    private static bool VerifyPassword(string password, string storedPassword)
    {
        // A blank stored hash fails verification.
        if (string.IsNullOrWhiteSpace(storedPassword))
        {
            return false;
        }

        // Stored values beginning with "$2" are checked with BCrypt.Verify.
        if (storedPassword.StartsWith("$2", StringComparison.Ordinal))
        {
            return BCrypt.Net.BCrypt.Verify(password, storedPassword);
        }

        return storedPassword == password;
    }

    private static UserProfileResponseModel ToResponse(User user)
    {
        // Name falls back to Username when blank, and null optional fields become empty strings.
        return new UserProfileResponseModel
        {
            Id = user.Id,
            Username = user.Username,
            Name = string.IsNullOrWhiteSpace(user.Name) ? user.Username : user.Name,
            Position = user.Position ?? string.Empty,
            Email = user.Email ?? string.Empty,
            Phone = user.Phone ?? string.Empty,
            Address = user.Address ?? string.Empty,
            ProfileImagePath = user.ProfileImagePath ?? string.Empty
        };
    }
}
