/*
 * Drives sign-in through the running API with the shared "api" fixture. Each test gets a fresh
 * user or client, posts to the Auth endpoints, and checks the HTTP status and, where it matters,
 * the stored user row read back through a new database context. The refresh test depends on call
 * order: the old token is replayed after its rotation, and the new token is tried only after that.
 */
using System.Net;
using Database.AppDbContextModels;
using Domain.Features.AuthFeatures;
using Microsoft.EntityFrameworkCore;
using Shared;

namespace Api.Tests;

/// <summary>Sign-in, refresh, logout and the token every other endpoint needs.</summary>
[Collection("api")]
public class AuthTests(ApiFixture api)
{
    [Fact]
    public async Task Login_Gives_Tokens_And_Upgrades_A_Plain_Password_To_BCrypt()
    {
        // The fixture signs a new user in with this password, and the test then reads the stored
        // hash back from the database.
        var user = await api.CreateUserAndSignInAsync("plain-secret");

        Assert.NotEmpty(user.Login.Token);
        Assert.NotEmpty(user.Login.RefreshToken);
        await using var db = api.NewDbContext();
        var hash = await db.Users.Where(u => u.Id == user.UserId).Select(u => u.PasswordHash).SingleAsync();
        // A BCrypt hash begins with "$2", and Verify proves it still matches the original
        // password, so the stored value is no longer the plain text.
        Assert.StartsWith("$2", hash);
        Assert.True(BCrypt.Net.BCrypt.Verify("plain-secret", hash));
    }

    [Fact]
    public async Task Wrong_Passwords_Lock_The_Account_Out()
    {
        // The random 12-hex-character suffix keeps the username unique, so failed attempts from
        // earlier runs can't count against it.
        var user = new User { Username = "lock" + Guid.NewGuid().ToString("N")[..12], PasswordHash = "right", IsActive = true };
        await using (var db = api.NewDbContext())
        {
            db.Users.Add(user);
            await db.SaveChangesAsync();
        }
        var client = api.CreateClient();

        // Auth:MaxFailedLoginAttempts is 5 in Api/custom-setting-development.json.
        for (var i = 0; i < 5; i++)
            Assert.Equal(HttpStatusCode.BadRequest, (await api.LoginAsync(client, user.Username, "wrong")).Status);
        // Once the limit is reached, even the right password is refused with 400 and the generic
        // message, and LockoutUntil gets a value in the database.
        var locked = await api.LoginAsync(client, user.Username, "right");

        Assert.Equal(HttpStatusCode.BadRequest, locked.Status);
        Assert.Equal("Invalid username or password.", locked.Result!.Message);
        await using var check = api.NewDbContext();
        Assert.NotNull(await check.Users.Where(u => u.Id == user.Id).Select(u => u.LockoutUntil).SingleAsync());
    }

    [Fact]
    public async Task Refresh_Rotates_The_Token_And_Reusing_A_Rotated_One_Revokes_The_Family()
    {
        var user = await api.CreateUserAndSignInAsync();
        var client = api.CreateClient();

        var rotated = await client.PostAsync<LoginResponseModel>("api/Auth/Refresh", new RefreshTokenRequestModel { RefreshToken = user.Login.RefreshToken });
        Assert.Equal(HttpStatusCode.OK, rotated.Status);
        var newToken = rotated.Result!.Data!.RefreshToken;
        Assert.NotEqual(user.Login.RefreshToken, newToken);

        // Sending the already rotated token again must fail. Afterwards the token it was exchanged
        // for fails too, which shows the replay revoked the whole chain and not only the old
        // token.
        var replay = await client.PostAsync<LoginResponseModel>("api/Auth/Refresh", new RefreshTokenRequestModel { RefreshToken = user.Login.RefreshToken });
        Assert.Equal(HttpStatusCode.Unauthorized, replay.Status);
        Assert.Equal(EnumRespType.Unauthorized, replay.Result!.Type);
        var afterReplay = await client.PostAsync<LoginResponseModel>("api/Auth/Refresh", new RefreshTokenRequestModel { RefreshToken = newToken });
        Assert.Equal(HttpStatusCode.Unauthorized, afterReplay.Status);
    }

    [Fact]
    public async Task Logout_Is_Idempotent_And_Ends_The_Refresh_Token()
    {
        var user = await api.CreateUserAndSignInAsync();
        var logout = new LogoutRequestModel { RefreshToken = user.Login.RefreshToken };

        // Both logouts answer 200, so a second call with an ended token is not an error.
        Assert.Equal(HttpStatusCode.OK, (await user.Client.PostAsync<bool>("api/Auth/Logout", logout)).Status);
        Assert.Equal(HttpStatusCode.OK, (await user.Client.PostAsync<bool>("api/Auth/Logout", logout)).Status);
        var refresh = await user.Client.PostAsync<LoginResponseModel>("api/Auth/Refresh", new RefreshTokenRequestModel { RefreshToken = user.Login.RefreshToken });
        Assert.Equal(HttpStatusCode.Unauthorized, refresh.Status);
    }

    [Fact]
    public async Task Endpoints_Answer_401_Without_A_Token()
    {
        // A fresh client sends no bearer token and a null body, and the reply still carries the
        // API's own Unauthorized type.
        var reply = await api.CreateClient().PostAsync<object>("api/UserProfile/GetProfile", null);

        Assert.Equal(HttpStatusCode.Unauthorized, reply.Status);
        Assert.Equal(EnumRespType.Unauthorized, reply.Result!.Type);
    }
}
