using Admin.App.Apis;
using Database.AppDbContextModels;
using Domain.Features.AuthFeatures;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;
using Shared;
using SmartLedgerAPP;
using SmartLedgerAPP.Features.Auth;

namespace Desktop.Tests;

/// <summary>
/// The real API host (Api/Program.cs with its stage settings) listening on the ApiBaseUrl the app reads from the
/// tests' Config/, on a database of its own at the MariaDB on 127.0.0.1 (made by the API start, dropped when the
/// test run ends). Started once per test run, on first use.
/// </summary>
public static class ApiServer
{
    private static readonly SemaphoreSlim Gate = new(1, 1);
    private static WebApplicationFactory<Program>? _factory;
    private static DbContextOptions<AppDbContext> _dbOptions = null!;

    private static LoginResponseModel? _session;

    /// <summary>
    /// Adds a user and signs in through the program's ApiService as LoginViewModel does (TokenStore.Apply), so the
    /// app's calls carry the token. Sign-in is rate limited per address (10 a minute, and the whole run shares
    /// 127.0.0.1), so the run signs in once here and each later call applies that session again. One call per test
    /// class.
    /// </summary>
    public static async Task<LoginResponseModel> SignInAsync()
    {
        if (_session is null)
        {
            var (username, password) = await AddUserAsync();
            var api = App.Current.Services.GetRequiredService<ApiService>();
            var reply = await api.Login(new LoginRequestModel { Username = username, Password = password });
            Assert.True(reply is { IsSuccess: true, Data: not null }, $"login: {reply?.Message}");
            _session = reply!.Data!;
        }
        TokenStore.Apply(_session);
        return _session;
    }

    /// <summary>A users row with a plain-text password (the first login hashes it), as the README adds one.</summary>
    public static async Task<(string Username, string Password)> AddUserAsync(string? name = null)
    {
        await StartAsync();
        var password = "pw-" + Guid.NewGuid().ToString("N")[..8];
        var user = new User { Username = "u" + Guid.NewGuid().ToString("N")[..16], PasswordHash = password, Name = name, IsActive = true };
        await using (var db = NewDbContext())
        {
            db.Users.Add(user);
            await db.SaveChangesAsync();
        }
        return (user.Username, password);
    }

    /// <summary>The API's database, for a test to inspect rows a job leaves behind.</summary>
    public static AppDbContext NewDbContext() => new(_dbOptions);

    private static async Task StartAsync()
    {
        await Gate.WaitAsync();
        try
        {
            if (_factory is not null) return;
            var connection = new MySqlConnectionStringBuilder(StageSetting("DbConnection"))
            {
                Database = $"smartledger_test_{Guid.NewGuid():N}"[..32]
            };
            // The host reads DbConnection from the environment (its stage config adds it last).
            Environment.SetEnvironmentVariable("DbConnection", connection.ConnectionString);
            var factory = new WebApplicationFactory<Program>();
            factory.UseKestrel(new Uri(App.Current.Services.GetRequiredService<CustomSettingModel>().ApiBaseUrl).Port);
            await Task.Run(factory.StartServer);
            _dbOptions = factory.Services.CreateScope().ServiceProvider.GetRequiredService<DbContextOptions<AppDbContext>>();
            _factory = factory;
            AppDomain.CurrentDomain.ProcessExit += (_, _) =>
            {
                using (var db = new AppDbContext(_dbOptions)) db.Database.EnsureDeleted();
                factory.Dispose();
            };
        }
        finally
        {
            Gate.Release();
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
