using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP;
using SmartLedgerAPP.Features.Auth;
using SmartLedgerAPP.Features.MainWindow;
using SmartLedgerAPP.Features.Reusable;
using SmartLedgerAPP.Features.Shell;
using SmartLedgerAPP.Services;

// The app keeps its session in static state (TokenStore) and one navigation service: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Desktop.Tests;

/// <summary>The app's main window, sign-in through its login page, and answers to its dialogs.</summary>
public static class AppSession
{
    public static INavigationService Navigation => App.Current.Services.GetRequiredService<INavigationService>();

    public static MainWindow ShowMainWindow()
    {
        var mainViewModel = App.Current.Services.GetRequiredService<MainWindowViewModel>();
        var window = new MainWindow { DataContext = mainViewModel, Width = 1600, Height = 1000 };
        window.Show();
        Dispatcher.UIThread.RunJobs();
        return window;
    }

    /// <summary>Runs the login page's LoginCommand as its button does; returns the page's view model.</summary>
    public static async Task<LoginViewModel> SignInAsync(string username, string password)
    {
        Navigation.ResetTo<LoginViewModel>();
        var login = (LoginViewModel)Navigation.CurrentView;
        login.Request.Username = username;
        login.Request.Password = password;
        await login.LoginCommand.ExecuteAsync(null);
        Dispatcher.UIThread.RunJobs();
        // The whole run shares one address's 10 sign-ins a minute: past it, wait for the window and press again.
        if (login.ErrorMessage.StartsWith("Too many attempts"))
        {
            await Task.Delay(TimeSpan.FromSeconds(61));
            await login.LoginCommand.ExecuteAsync(null);
            Dispatcher.UIThread.RunJobs();
        }
        return login;
    }

    public static LoggedInShellViewModel Shell => Assert.IsType<LoggedInShellViewModel>(Navigation.CurrentView);

    /// <summary>Presses the confirm (or cancel) button of the next result/confirm dialog that opens.</summary>
    public static void AnswerNextDialog(bool confirm)
    {
        IDisposable? handler = null;
        handler = Window.WindowOpenedEvent.AddClassHandler<ResultDialog>((dialog, _) =>
        {
            handler!.Dispose();
            var viewModel = (ResultDialogViewModel)dialog.DataContext!;
            Dispatcher.UIThread.Post(() => (confirm ? viewModel.ConfirmCommand : viewModel.CancelCommand).Execute(null));
        });
    }

    /// <summary>Lets the UI thread run until the condition holds (API calls answer on it).</summary>
    public static async Task WaitUntil(Func<bool> condition, int seconds = 10)
    {
        for (var waited = 0; !condition() && waited < seconds * 20; waited++)
        {
            await Task.Delay(50);
            Dispatcher.UIThread.RunJobs();
        }
        Assert.True(condition(), "timed out waiting for the app");
    }
}
