/*
 * Serves the signed-in user's own profile: reading it, editing its details, changing the password
 * and uploading a profile image, each delegated to IUserProfileService. The user id in every
 * action comes from the base controller's CurrentUserId, never from the request body, so each call
 * acts on the caller's own account.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;
using Shared.Extensions;

namespace Domain.Features.UserProfileFeatures;

public class UserProfileController : BaseController
{
    private readonly IUserProfileService _service;

    public UserProfileController(IOptionsMonitor<CustomSettingModel> setting, IUserProfileService service)
        : base(setting)
    {
        _service = service;
    }

    [HttpPost("GetProfile")]
    public async Task<IActionResult> GetProfileAsync([FromBody] object request)
    {
        var response = await _service.GetProfileAsync(CurrentUserId);
        return Execute(response);
    }

    [HttpPost("UpdateProfile")]
    public async Task<IActionResult> UpdateProfileAsync([FromBody] object request)
    {
        var model = GetData<UpdateProfileRequestModel>();
        // This overwrites any UserId sent in the payload, so the update targets the current user
        // whatever the payload says.
        model.UserId = CurrentUserId;
        var response = await _service.UpdateProfileAsync(model);
        return Execute(response);
    }

    [HttpPost("UpdatePassword")]
    public async Task<IActionResult> UpdatePasswordAsync([FromBody] object request)
    {
        var model = GetData<UpdatePasswordRequestModel>();
        model.UserId = CurrentUserId;
        var response = await _service.UpdatePasswordAsync(model);
        return Execute(response);
    }

    [HttpPost("UploadProfileImage")]
    public async Task<IActionResult> UploadProfileImageAsync([FromForm] string request, IFormFile imageFile)
    {
        // The image arrives as a multipart form file, and the service checks its length and
        // extension before saving it.
        var response = await _service.UploadProfileImageAsync(CurrentUserId, imageFile);
        return Execute(response);
    }
}
