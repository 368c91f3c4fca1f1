/*
 * Streams stored profile images over GET. The catch-all route lets the path include slashes, as in
 * api/UserProfile/ProfileImage/Images/UserProfile/user_7_<timestamp>.png. The service resolves
 * that path to a file on disk, and a null result becomes 404.
 */
using Microsoft.AspNetCore.Mvc;

namespace Domain.Features.UserProfileFeatures;

[ApiController]
[Route("api/UserProfile/ProfileImage")]
public class UserProfileImageController : ControllerBase
{
    private readonly IUserProfileService _service;

    public UserProfileImageController(IUserProfileService service)
    {
        _service = service;
    }

    [HttpGet("{*relativePath}")]
    public async Task<IActionResult> GetProfileImageAsync(string relativePath)
    {
        var image = await _service.GetProfileImageFileAsync(relativePath);
        if (image is null)
        {
            return NotFound();
        }

        return PhysicalFile(image.Value.PhysicalPath, image.Value.ContentType);
    }
}
