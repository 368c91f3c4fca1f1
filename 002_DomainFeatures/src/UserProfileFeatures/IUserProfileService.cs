using Microsoft.AspNetCore.Http;
using Shared;

namespace Domain.Features.UserProfileFeatures;

/// <summary>
/// Contract for a user's own profile, image and password.
/// </summary>
public interface IUserProfileService
{
    /// <summary>
    /// User ids are long here, while staff ids are int.
    /// </summary>
    Task<Result<UserProfileResponseModel>> GetProfileAsync(long userId);
    Task<Result<UserProfileResponseModel>> UpdateProfileAsync(UpdateProfileRequestModel request);
    Task<Result<UserProfileResponseModel>> UploadProfileImageAsync(long userId, IFormFile imageFile);
    /// <summary>
    /// Returns null when no file is resolved for the path; otherwise gives the physical path and
    /// content type for serving.
    /// </summary>
    Task<(string PhysicalPath, string ContentType)?> GetProfileImageFileAsync(string relativePath);
    Task<Result<UserProfileResponseModel>> UpdatePasswordAsync(UpdatePasswordRequestModel request);
}
