/*
 * Builds the dependency-injection container once Avalonia finishes starting, then sets up global
 * input helpers and the saved theme before any window exists. In a desktop lifetime it resolves
 * the main view model and shows the login screen first. It also starts a background attempt to
 * restore the previous session from a saved refresh token. TokenStore is the shared state:
 * restoring a session fills it, and its SessionEnded event sends navigation back to login.
 * ConfigureServices must run before anything resolves from Services.
 */
#nullable enable
using System;
using System.Threading.Tasks;
using Admin.App.Apis;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Services.ApiServices;
using SmartLedgerAPP.Api;
using SmartLedgerAPP.Features.Auth;
using SmartLedgerAPP.Features.Dashboard;
using SmartLedgerAPP.Features.MainWindow;
using SmartLedgerAPP.Features.Shell;
using SmartLedgerAPP.Features.UserProfileFeatures;
using SmartLedgerAPP.Helpers;
using SmartLedgerAPP.Services;

namespace SmartLedgerAPP;

public class App : Application
{
    public new static App Current => (App)Application.Current!;

    /// <summary>
    /// Stays null until OnFrameworkInitializationCompleted builds the provider, so reading it
    /// earlier gives null despite the non-nullable type.
    /// </summary>
    public IServiceProvider Services { get; private set; } = null!;

    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        var serviceCollection = new ServiceCollection();
        ConfigureServices(serviceCollection);
        Services = serviceCollection.BuildServiceProvider();

        ImeCompositionHelper.Register();
        SearchShortcut.Register();
        ThemeManager.ApplySavedTheme();

        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            var mainViewModel = Services.GetRequiredService<MainWindowViewModel>();
            var navigation = mainViewModel.Navigation;
            // The login screen is set first so the window has content while the session restore
            // runs; a successful restore replaces it with the shell.
            navigation.ResetTo<LoginViewModel>();

            TokenStore.SessionEnded += () =>
            {
                // Posting to the UI dispatcher keeps navigation on the UI thread whichever thread
                // raises SessionEnded.
                Dispatcher.UIThread.Post(() => navigation.ResetTo<LoginViewModel>());
            };

            // Not awaited, so the main window appears at once instead of waiting on the network.
            _ = RestoreSessionAsync(navigation);

            var mainWindow = new Features.MainWindow.MainWindow { DataContext = mainViewModel };
            desktop.MainWindow = mainWindow;
        }

        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>
    /// Only two outcomes change state. A successful refresh with data stores the tokens and opens
    /// the shell. An Unauthorized reply clears the saved tokens so the next start does not retry
    /// them. Any other reply or exception keeps the saved token and leaves the login screen up.
    /// </summary>
    private async Task RestoreSessionAsync(INavigationService navigation)
    {
        var refreshToken = TokenStore.LoadSavedRefreshToken();
        if (refreshToken == null)
        {
            return;
        }

        try
        {
            var response = await Services.GetRequiredService<ApiService>().RefreshSession(refreshToken);
            if (response != null && response.IsSuccess && response.Data != null)
            {
                TokenStore.Apply(response.Data);
                navigation.ResetTo<LoggedInShellViewModel>();
            }
            else if (response != null && response.Type == EnumRespType.Unauthorized)
            {
                TokenStore.Clear();
            }
        }
        catch (Exception)
        {
        }
    }

    private void ConfigureServices(IServiceCollection services)
    {
        services.AddSingleton<INavigationService, NavigationService>();
        services.AddSingleton<IDialogService, DialogService>();
        services.AddSingleton<ILoadingService, LoadingService>();

        // Config/appsettings.json names the stage; Config/custom-setting-{stage}.json holds the settings.
        var appSettings = ConfigurationExtension.LoadStageConfig();
        services.AddSingleton(appSettings);
        // One instance is registered directly, as IOptions and as IOptionsMonitor, so every
        // injection style reads the same object.
        services.AddSingleton<IOptions<CustomSettingModel>>(Options.Create(appSettings));
        services.AddSingleton<IOptionsMonitor<CustomSettingModel>>(new FixedOptionsMonitor<CustomSettingModel>(appSettings));

        services.AddHttpClient();
        services.AddTransient<AuthTokenHandler>();
        // AuthTokenHandler sits in this named client's pipeline; it is registered as transient
        // above because the client factory creates handler instances itself when it builds the
        // pipeline.
        services.AddHttpClient("IHttpClientFactory", client =>
            {
                // new Uri throws if ApiBaseUrl is not an absolute URI, and this runs when the
                // named client is created, not at registration.
                client.BaseAddress = new Uri(appSettings.ApiBaseUrl);
            })
            .AddHttpMessageHandler<AuthTokenHandler>();

        services.AddLogging(builder =>
        {
            builder.AddDebug();
        });

        // One DefaultHttpContext is created and kept for the whole run, so every consumer of
        // IHttpContextAccessor sees the same context object.
        var httpContext = new DefaultHttpContext();
        var httpContextAccessor = new HttpContextAccessor { HttpContext = httpContext };
        services.AddSingleton<IHttpContextAccessor>(httpContextAccessor);

        services.AddSingleton<AuthenticationStateProvider, DesktopAuthenticationStateProvider>();
        services.AddSingleton<HttpClientService>();
        services.AddSingleton<ApiService>();
        services.AddSingleton<InjectService>();

        // Transient, so each resolve yields a fresh view model with its own state.
        services.AddTransient<MainWindowViewModel>();
        services.AddTransient<LoginViewModel>();
        services.AddTransient<DashboardViewModel>();
        services.AddTransient<LoggedInShellViewModel>();
        services.AddTransient<UserProfileViewModel>();
    }

    /// <summary>The settings do not change while the app runs, so the monitor only hands out the one instance.</summary>
    private sealed class FixedOptionsMonitor<T>(T value) : IOptionsMonitor<T>
    {
        public T CurrentValue => value;
        public T Get(string? name) => value;
        public IDisposable? OnChange(Action<T, string?> listener) => null;
    }
}
