/*
 * Checks behaviour shared across features through the API: the serial-code preview, how a
 * unique-key violation is answered, and the CreatedBy audit stamp. One signed-in user serves every
 * test in the class.
 */
using System.Net;
using Database.AppDbContextModels;
using Domain.Features.MasterSetupFeatures.CategoryFeatures;
using Microsoft.EntityFrameworkCore;
using Shared;

namespace Api.Tests;

/// <summary>Code preview, duplicate-key answers and the audit stamp on saved rows.</summary>
[Collection("api")]
public class CrossCuttingTests(ApiFixture api)
{
    /// <summary>
    /// The field is static because xUnit builds a new class instance per test, and caching the Task
    /// lets all three tests reuse one sign-in.
    /// </summary>
    private static Task<SignedInUser>? _user;
    private Task<SignedInUser> UserAsync() => _user ??= api.CreateUserAndSignInAsync();

    [Fact]
    public async Task Next_Code_Is_A_Preview_That_Does_Not_Advance()
    {
        var user = await UserAsync();
        // A random prefix such as "T" plus six upper-case hex digits has no codes yet, so
        // numbering starts at 1, padded to four digits.
        var prefix = "T" + Guid.NewGuid().ToString("N")[..6].ToUpper();

        var first = await user.Client.PostAsync<string>("api/SerialTracker/GetNextCode", prefix);
        var second = await user.Client.PostAsync<string>("api/SerialTracker/GetNextCode", prefix);

        Assert.Equal(prefix + "0001", first.Result!.Data);
        // Getting the same answer twice shows the preview leaves the counter where it was.
        Assert.Equal(prefix + "0001", second.Result!.Data);
    }

    [Fact]
    public async Task A_Unique_Key_Violation_Answers_400_DuplicateRecord()
    {
        var user = await UserAsync();
        var prefix = "D" + Guid.NewGuid().ToString("N")[..6].ToUpper();
        await using (var db = api.NewDbContext())
        {
            // A deleted tracker keeps its prefix, so the service's new tracker for it collides.
            db.SerialTrackers.Add(new SerialTracker { Prefix = prefix, DigitCount = 4, DelFg = true, CreatedDate = DateTime.Now });
            await db.SaveChangesAsync();
        }

        var reply = await user.Client.PostAsync<string>("api/SerialTracker/GetNextCode", prefix);

        Assert.Equal(HttpStatusCode.BadRequest, reply.Status);
        Assert.Equal(EnumRespType.DuplicateRecord, reply.Result!.Type);
    }

    [Fact]
    public async Task Saved_Rows_Carry_The_Signed_In_User()
    {
        var user = await UserAsync();
        var name = "Audit " + Guid.NewGuid().ToString("N")[..8];

        Assert.Equal(HttpStatusCode.OK, (await user.Client.PostAsync<object>("api/Category/Create", new CategoryRequestModel { Name = name })).Status);

        await using var db = api.NewDbContext();
        // The created category's CreatedBy must be the id of the user whose token made the
        // request.
        Assert.Equal(user.UserId, await db.Categories.Where(c => c.Name == name).Select(c => c.CreatedBy).SingleAsync());
    }
}
