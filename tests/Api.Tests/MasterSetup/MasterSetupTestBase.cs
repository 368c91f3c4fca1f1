/*
 * Gives master-setup test classes shared helpers that drive the API over HTTP and assert on its
 * replies. The constructor signs in one user the first time any derived class is built and keeps
 * it in a static field, so every later instance reuses that client. Ok and Refused post and check
 * the reply, and Find wraps the paginated search. RoundTrip chains create, search, update,
 * read-back, delete and a search for deleted rows, for any entity type with an Id and a DelFg or
 * DelFlg property.
 */
using System.Net;
using Domain.Features.MasterSetupFeatures.CategoryFeatures;
using Domain.Features.MasterSetupFeatures.ProductUnitFeatures;
using Shared;
using Shared.Models;
using Xunit;

namespace Api.Tests;

/// <summary>
/// Calls of the master-setup tests: one signed-in user for all of them (sign-in is rate limited),
/// a checked POST, the paginated search, and the round trip every setup job shares.
/// </summary>
public abstract class MasterSetupTestBase
{
    /// <summary>
    /// Static, so it is shared by every derived test class in the process; only the first
    /// constructor call signs in.
    /// </summary>
    private static SignedInUser? _user;
    protected readonly ApiFixture Fixture;
    protected HttpClient Client => _user!.Client;

    protected MasterSetupTestBase(ApiFixture fixture)
    {
        Fixture = fixture;
        _user ??= fixture.CreateUserAndSignInAsync().GetAwaiter().GetResult();
    }

    /// <summary>
    /// Adds eight hex characters of a new Guid, e.g. "cat" plus "3f9a0c1b", so names differ between
    /// runs and a search by the name is expected to match a single row.
    /// </summary>
    protected static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];

    protected async Task<T?> Ok<T>(string route, object? payload)
    {
        var reply = await Client.PostAsync<T>(route, payload);
        // The message puts route, HTTP status and server message into the failure output; a null
        // Result fails the assertion rather than throwing.
        Assert.True(reply.Result?.IsSuccess == true, $"{route}: {reply.Status} {reply.Result?.Message}");
        return reply.Result!.Data;
    }

    protected async Task Refused<T>(string route, object? payload, EnumRespType type)
    {
        var reply = await Client.PostAsync<T>(route, payload);
        Assert.Equal(HttpStatusCode.BadRequest, reply.Status);
        Assert.Equal(type, reply.Result!.Type);
    }

    protected async Task<List<T>> Find<T>(string controller, string term, bool includeDeleted = false)
        => (await Ok<PagingResponse<T>>($"api/{controller}/getAllPaginated", new
        {
            IncludeDeleted = includeDeleted,
            PageSetting = new PageSettingModel { SearchValue = term, PageSize = 50 }
        }))!.DataList;

    /// <summary>
    /// Reads Id by reflection, so T must have an int Id property; a missing property throws.
    /// </summary>
    private static int IdOf<T>(T row) => (int)typeof(T).GetProperty("Id")!.GetValue(row)!;

    /// <summary>
    /// Create, find it by search, update (read back by GetById and in GetAll), delete, and see it
    /// gone from the search unless deleted rows are asked for. Returns the row as first found.
    /// </summary>
    protected async Task<T> RoundTrip<T>(string controller, string term, object create, Func<T, object> update, Func<T, bool> updated)
    {
        await Ok<T>($"api/{controller}/Create", create);
        var row = Assert.Single(await Find<T>(controller, term));
        var id = IdOf(row);

        await Ok<T>($"api/{controller}/Update", update(row));
        Assert.True(updated((await Ok<T>($"api/{controller}/GetById", id))!));
        Assert.Contains((await Ok<List<T>>($"api/{controller}/GetAll", new { }))!, x => IdOf(x) == id);

        await Ok<T>($"api/{controller}/Delete", id);
        Assert.Empty(await Find<T>(controller, term));
        var deleted = Assert.Single(await Find<T>(controller, term, includeDeleted: true));
        // Entities name their soft-delete flag either DelFg or DelFlg; the first one found is
        // read.
        var flag = typeof(T).GetProperty("DelFg") ?? typeof(T).GetProperty("DelFlg");
        Assert.True((bool)flag!.GetValue(deleted)!);
        return row;
    }

    protected async Task<CategoryResponseModel> NewCategoryAsync(string type)
    {
        var name = Unique("cat");
        await Ok<CategoryResponseModel>("api/Category/Create", new CategoryRequestModel { Name = name, Type = type });
        return Assert.Single(await Find<CategoryResponseModel>("Category", name));
    }

    protected async Task<ProductUnitResponseModel> NewUnitAsync(string type, int? categoryId = null)
    {
        var name = Unique("unit");
        await Ok<ProductUnitResponseModel>("api/ProductUnits/Create",
            new ProductUnitRequestModel { UnitName = name, Symbol = "u", Type = type, CategoryId = categoryId });
        return Assert.Single(await Find<ProductUnitResponseModel>("ProductUnits", name));
    }
}
