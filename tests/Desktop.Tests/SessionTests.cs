/*
 * Tests the session lifecycle against the API: a wrong and then a correct password at login,
 * sign-out after a declined and then an accepted confirmation, and token refresh when the access
 * token is rejected. Each test adds a fresh user through ApiServer and shows the main window
 * first. Shell, Navigation, SignInAsync and AnswerNextDialog come from AppSession through using
 * static. Session state lives in TokenStore, which the tests read and alter, and each test clears
 * or ends the session before it finishes.
 */
using Avalonia.Threading;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Admin.App.Apis;
using SmartLedgerAPP;
using SmartLedgerAPP.Features.Auth;
using SmartLedgerAPP.Features.Dashboard;
using static Desktop.Tests.AppSession;

namespace Desktop.Tests;

/// <summary>Sign in, sign out and the token refresh, against the API on 127.0.0.1.</summary>
public class SessionTests
{
    [Avalonia.Headless.XUnit.AvaloniaFact]
    public async Task Sign_in_shows_the_servers_message_for_a_wrong_password_and_opens_the_shell_at_the_dashboard()
    {
        var (username, password) = await ApiServer.AddUserAsync();
        ShowMainWindow();

        // Prefixing "not-" makes the password wrong while keeping the user valid. The login view
        // model must stay current and carry the server's message.
        var login = await SignInAsync(username, "not-" + password);
        Assert.Equal("Invalid username or password.", login.ErrorMessage);
        Assert.IsType<LoginViewModel>(Navigation.CurrentView);

        await SignInAsync(username, password);
        Assert.IsType<DashboardViewModel>(Shell.CurrentSubPage);
        // Clears the session so a later test does not start signed in.
        TokenStore.Clear();
    }

    [Avalonia.Headless.XUnit.AvaloniaFact]
    public async Task Sign_out_asks_revokes_the_refresh_token_on_the_server_and_returns_to_login()
    {
        var (username, password) = await ApiServer.AddUserAsync();
        ShowMainWindow();
        await SignInAsync(username, password);
        // The shell is captured before logout so the declined case can assert that the same
        // instance is still current.
        var shell = Shell;
        // The user id is read now because the accepted logout clears TokenStore.
        var userId = (int)TokenStore.UserId;

        // A declined confirmation must leave the shell in place.
        AnswerNextDialog(confirm: false);
        await shell.LogoutCommand.ExecuteAsync(null);
        Assert.Same(shell, Navigation.CurrentView);

        AnswerNextDialog(confirm: true);
        await shell.LogoutCommand.ExecuteAsync(null);
        Assert.IsType<LoginViewModel>(Navigation.CurrentView);
        Assert.False(TokenStore.IsAuthenticated);
        await using var db = ApiServer.NewDbContext();
        var tokens = await db.RefreshTokens.Where(t => t.UserId == userId).ToListAsync();
        // NotEmpty stops Assert.All from passing on an empty list. Every refresh token of the user
        // must have RevokedAt set.
        Assert.NotEmpty(tokens);
        Assert.All(tokens, t => Assert.NotNull(t.RevokedAt));
    }

    [Avalonia.Headless.XUnit.AvaloniaFact]
    public async Task A_rejected_access_token_is_refreshed_and_the_call_succeeds_a_revoked_refresh_token_ends_the_session()
    {
        var (username, password) = await ApiServer.AddUserAsync();
        ShowMainWindow();
        await SignInAsync(username, password);
        var apiService = App.Current.Services.GetRequiredService<ApiService>();
        var sessionEnded = 0;
        void OnEnded() => sessionEnded++;
        // Counts SessionEnded raises. The handler is removed in finally because TokenStore
        // outlives the test.
        TokenStore.SessionEnded += OnEnded;
        try
        {
            var firstRefreshToken = TokenStore.RefreshToken;
            // Appending to the token breaks its signature. The next call must refresh and retry,
            // and the refresh token must change.
            TokenStore.Token += "x";   // the server answers 401 to a token whose signature fails
            var profile = await apiService.GetUserProfile(TokenStore.UserId);
            Assert.True(profile.IsSuccess, profile.Message);
            Assert.NotEqual(firstRefreshToken, TokenStore.RefreshToken);   // rotated by api/auth/Refresh

            // Revokes the current refresh token, so the next refresh attempt is refused.
            await apiService.Logout(TokenStore.RefreshToken!);   // revoked on the server
            TokenStore.Token += "x";
            var rejected = await apiService.GetUserProfile(TokenStore.UserId);
            // Runs pending UI-thread jobs before the session-ended count is checked.
            Dispatcher.UIThread.RunJobs();
            Assert.False(rejected.IsSuccess);
            // The refused refresh must end the session exactly once.
            Assert.Equal(1, sessionEnded);
            Assert.False(TokenStore.IsAuthenticated);
        }
        finally
        {
            TokenStore.SessionEnded -= OnEnded;
        }
    }
}
