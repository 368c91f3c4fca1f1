/*
 * Holds the profile read model and the request models for editing details, changing the password
 * and uploading an image. Each is keyed by a long user id, which the service narrows to int.
 */
using Microsoft.AspNetCore.Http;

namespace Domain.Features.UserProfileFeatures;

public class UserProfileResponseModel
{
    public long Id { get; set; }
    public string Username { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Position { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string Phone { get; set; } = string.Empty;
    public string Address { get; set; } = string.Empty;
    public string ProfileImagePath { get; set; } = string.Empty;
}

public class UpdateProfileRequestModel
{
    /// <summary>
    /// The controller sets this from the current user; a blank ProfileImagePath below leaves the
    /// stored image path unchanged.
    /// </summary>
    public long UserId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Position { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string Phone { get; set; } = string.Empty;
    public string Address { get; set; } = string.Empty;
    public string ProfileImagePath { get; set; } = string.Empty;
}

public class UpdatePasswordRequestModel
{
    public long UserId { get; set; }
    public string CurrentPassword { get; set; } = string.Empty;
    public string NewPassword { get; set; } = string.Empty;
    /// <summary>
    /// This must equal NewPassword exactly, or the service rejects the change before checking
    /// CurrentPassword.
    /// </summary>
    public string ConfirmNewPassword { get; set; } = string.Empty;
}

public class UploadProfileImageRequestModel
{
    public long UserId { get; set; }
    public IFormFile? ImageFile { get; set; }
}
