using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP;
using SmartLedgerAPP.Features.Auth;
using SmartLedgerAPP.Features.MainWindow;

namespace Desktop.Tests;

public class LoginPageTests
{
    /// <summary>
    /// The main window as App opens it for a desktop lifetime (the headless platform has none): the view model
    /// from App's services, reset to the login page.
    /// </summary>
    private static LoginView ShowLoginPage()
    {
        var mainViewModel = App.Current.Services.GetRequiredService<MainWindowViewModel>();
        mainViewModel.Navigation.ResetTo<LoginViewModel>();
        var window = new MainWindow { DataContext = mainViewModel };
        window.Show();
        Dispatcher.UIThread.RunJobs();
        return window.GetVisualDescendants().OfType<LoginView>().Single();
    }

    private static T Part<T>(Visual root, string styleClass) where T : Control =>
        root.GetVisualDescendants().OfType<T>().First(c => c.Classes.Contains(styleClass));

    private static Color ThemeColor(string key) =>
        Application.Current!.TryGetResource(key, Application.Current.ActualThemeVariant, out var value) ? (Color)value! : default;

    [AvaloniaFact]
    public void App_opens_at_the_login_page_with_the_global_styles_and_resources()
    {
        var page = ShowLoginPage();

        // Login style sheet with the theme brushes built from the palette, the global sheet's corner radius
        // (a StaticResource through the style build context), and the icons.
        Assert.Equal(ThemeColor("palette-accent-strong"), ((ISolidColorBrush)Part<Border>(page, "login-hero").Background!).Color);
        Assert.Equal(ThemeColor("palette-surface"), ((ISolidColorBrush)Part<Border>(page, "login-form-panel").Background!).Color);
        Assert.Equal(new CornerRadius(8), Part<TextBox>(page, "login-input").CornerRadius);
        Assert.NotNull(Part<PathIcon>(page, "login-hero-icon").Data);
        Assert.Equal(ThemeColor("palette-accent"), ((ISolidColorBrush)Part<Button>(page, "login-btn")
            .GetVisualDescendants().OfType<Avalonia.Controls.Presenters.ContentPresenter>().First().Background!).Color);
    }

    [AvaloniaFact]
    public void Empty_username_or_password_is_refused_with_its_message_before_any_call()
    {
        var page = ShowLoginPage();
        var viewModel = (LoginViewModel)page.DataContext!;
        viewModel.Request.Username = "admin";
        viewModel.Request.Password = "   ";

        Part<Button>(page, "login-btn").Command!.Execute(null);
        Dispatcher.UIThread.RunJobs();

        // A call would end in a server reply or "Connection error: …" (nothing listens in the tests).
        var error = Part<TextBlock>(page, "login-error");
        Assert.Equal("Username and password are required.", error.Text);
        Assert.True(Part<Border>(page, "login-error-box").IsEffectivelyVisible);
        Assert.False(viewModel.IsLoading);
    }
}
