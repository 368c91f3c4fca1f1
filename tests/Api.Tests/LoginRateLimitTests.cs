/*
 * Sends eleven failed logins from one client and expects the last one to be throttled. The
 * collection definition gives this test its own fixture instance.
 */
using System.Net;
using Domain.Features.AuthFeatures;

namespace Api.Tests;

/// <summary>A host of its own, so filling its login bucket starves no other test.</summary>
[CollectionDefinition("api-rate-limit")]
public class LoginRateLimitCollection : ICollectionFixture<ApiFixture> { }

[Collection("api-rate-limit")]
public class LoginRateLimitTests(ApiFixture api)
{
    [Fact]
    public async Task Login_Answers_429_Past_10_Tries_A_Minute()
    {
        var client = api.CreateClient();
        var login = new LoginRequestModel { Username = "nobody", Password = "wrong" };

        // An unknown user gets 400 for each of the first ten tries, and the eleventh is answered
        // with 429 and a Retry-After value.
        for (var i = 0; i < 10; i++)
            Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync<LoginResponseModel>("api/Auth/Login", login)).Status);
        var eleventh = await client.PostAsync<LoginResponseModel>("api/Auth/Login", login);

        Assert.Equal(HttpStatusCode.TooManyRequests, eleventh.Status);
        Assert.NotNull(eleventh.RetryAfterSeconds);
    }
}
