using System.Net;
using System.Net.Http.Headers;
using Database.AppDbContextModels;
using Domain.Features.AuthFeatures;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;

namespace Api.Tests;

/// <summary>All API test classes share one host (and so one login rate-limit bucket).</summary>
[CollectionDefinition("api")]
public class ApiCollection : ICollectionFixture<ApiFixture> { }

public class SignedInUser
{
    public HttpClient Client { get; init; } = null!;
    public int UserId { get; init; }
    public string Username { get; init; } = "";
    public string Password { get; init; } = "";
    public LoginResponseModel Login { get; init; } = null!;
}

/// <summary>
/// The real API host (Api/Program.cs with its stage settings) on a database of its own on the
/// MariaDB at 127.0.0.1, created by the same code the API start runs; the database is dropped at the end.
/// </summary>
public class ApiFixture : IAsyncLifetime
{
    // The host reads DbConnection from the environment (AddStageConfig adds it last), so hosts start one at a time.
    private static readonly SemaphoreSlim HostStart = new(1, 1);
    private readonly WebApplicationFactory<Program> _factory = new();
    private IServiceScope _scope = null!;
    private DbContextOptions<AppDbContext> _dbOptions = null!;

    public async Task InitializeAsync()
    {
        await HostStart.WaitAsync();
        try
        {
            var connection = new MySqlConnectionStringBuilder(StageSetting("DbConnection"))
            {
                Database = $"smartledger_test_{Guid.NewGuid():N}"[..32]
            };
            Environment.SetEnvironmentVariable("DbConnection", connection.ConnectionString);
            _scope = _factory.Services.CreateScope();
            _dbOptions = _scope.ServiceProvider.GetRequiredService<DbContextOptions<AppDbContext>>();
        }
        finally
        {
            HostStart.Release();
        }
    }

    public async Task DisposeAsync()
    {
        await using (var db = NewDbContext()) await db.Database.EnsureDeletedAsync();
        _scope.Dispose();
        await _factory.DisposeAsync();
    }

    public HttpClient CreateClient() => _factory.CreateClient();

    public AppDbContext NewDbContext() => new(_dbOptions);

    public async Task<SignedInUser> CreateUserAndSignInAsync(string? password = null)
    {
        password ??= "pw-" + Guid.NewGuid().ToString("N")[..8];
        var user = new User { Username = "u" + Guid.NewGuid().ToString("N")[..16], PasswordHash = password, IsActive = true };
        await using (var db = NewDbContext())
        {
            db.Users.Add(user);
            await db.SaveChangesAsync();
        }

        var client = CreateClient();
        var reply = await LoginAsync(client, user.Username, password);
        Assert.True(reply.Status == HttpStatusCode.OK, $"login: {reply}");
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", reply.Result!.Data!.Token);
        return new SignedInUser { Client = client, UserId = user.Id, Username = user.Username, Password = password, Login = reply.Result.Data };
    }

    /// <summary>POSTs api/Auth/Login; on 429 waits for the Retry-After the limiter gives and tries again.</summary>
    public async Task<ApiReply<LoginResponseModel>> LoginAsync(HttpClient client, string username, string password)
    {
        var payload = new LoginRequestModel { Username = username, Password = password };
        for (var attempt = 0; ; attempt++)
        {
            var reply = await client.PostAsync<LoginResponseModel>("api/Auth/Login", payload);
            if (reply.Status != HttpStatusCode.TooManyRequests || attempt == 5) return reply;
            await Task.Delay(TimeSpan.FromSeconds((reply.RetryAfterSeconds ?? 60) + 1));
        }
    }

    /// <summary>A key as the API sees it: appsettings.json, then its stage file, then the environment.</summary>
    private static string? StageSetting(string key)
    {
        var apiFolder = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(apiFolder, "SmartLedger.slnx")))
            apiFolder = Path.GetDirectoryName(apiFolder)!;
        apiFolder = Path.Combine(apiFolder, "Api");

        var config = new ConfigurationBuilder().SetBasePath(apiFolder).AddJsonFile("appsettings.json").Build();
        return new ConfigurationBuilder().SetBasePath(apiFolder)
            .AddJsonFile("appsettings.json")
            .AddJsonFile($"custom-setting-{config["Stage"]!.ToLower()}.json")
            .AddEnvironmentVariables()
            .Build()[key];
    }
}
