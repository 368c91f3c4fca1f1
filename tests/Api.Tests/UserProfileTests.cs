/*
 * Checks the profile endpoints for the signed-in user: a profile update read back field by field,
 * a password change proven by a fresh login, and a picture upload fetched back byte for byte from
 * the path the server returns. All three tests share one user, created on first use.
 */
using System.Net;
using System.Net.Http.Headers;
using Domain.Features.UserProfileFeatures;

namespace Api.Tests;

/// <summary>The signed-in user's own profile, password and picture.</summary>
[Collection("api")]
public class UserProfileTests(ApiFixture api)
{
    /// <summary>
    /// The sign-in task itself is cached, so the user is created once and every test awaits the
    /// same task; the password test therefore changes the password of the user the other tests
    /// share.
    /// </summary>
    private static Task<SignedInUser>? _user;
    private Task<SignedInUser> UserAsync() => _user ??= api.CreateUserAndSignInAsync();

    [Fact]
    public async Task Updated_Profile_Is_Read_Back()
    {
        var user = await UserAsync();
        var update = new UpdateProfileRequestModel { Name = "Aung Aung", Position = "Manager", Email = "aung@example.com", Phone = "0912345678", Address = "Yangon" };

        Assert.Equal(HttpStatusCode.OK, (await user.Client.PostAsync<UserProfileResponseModel>("api/UserProfile/UpdateProfile", update)).Status);
        var profile = (await user.Client.PostAsync<UserProfileResponseModel>("api/UserProfile/GetProfile", null)).Result!.Data!;

        // Id and username come from sign-in and are not part of the update; profile.Id is cast to
        // int to compare with UserId.
        Assert.Equal((user.UserId, user.Username, "Aung Aung", "Manager", "aung@example.com", "0912345678", "Yangon"),
            ((int)profile.Id, profile.Username, profile.Name, profile.Position, profile.Email, profile.Phone, profile.Address));
    }

    [Fact]
    public async Task Changed_Password_Is_The_One_That_Logs_In()
    {
        var user = await UserAsync();
        var change = new UpdatePasswordRequestModel { CurrentPassword = user.Password, NewPassword = "new-secret", ConfirmNewPassword = "new-secret" };

        Assert.Equal(HttpStatusCode.OK, (await user.Client.PostAsync<UserProfileResponseModel>("api/UserProfile/UpdatePassword", change)).Status);

        // A new client without the session's token logs in with the new password, so success shows
        // the change was stored.
        Assert.Equal(HttpStatusCode.OK, (await api.LoginAsync(api.CreateClient(), user.Username, "new-secret")).Status);
    }

    [Fact]
    public async Task Uploaded_Picture_Is_Served_From_Its_Profile_Path()
    {
        var user = await UserAsync();
        var image = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3 };
        using var form = new MultipartFormDataContent();
        // The multipart form carries the user id as the request field and the bytes as the
        // imageFile part, typed image/png.
        form.Add(new StringContent(user.UserId.ToString()), "request");
        var file = new ByteArrayContent(image);
        file.Headers.ContentType = new MediaTypeHeaderValue("image/png");
        form.Add(file, "imageFile", "me.png");

        var upload = await (await user.Client.PostAsync("api/UserProfile/UploadProfileImage", form)).ReadReplyAsync<UserProfileResponseModel>();
        Assert.Equal(HttpStatusCode.OK, upload.Status);
        var path = upload.Result!.Data!.ProfileImagePath;

        // The path from the upload reply, put under ProfileImage, must serve back exactly the
        // uploaded bytes.
        Assert.Equal(image, await user.Client.GetByteArrayAsync($"api/UserProfile/ProfileImage/{path}"));
    }
}
