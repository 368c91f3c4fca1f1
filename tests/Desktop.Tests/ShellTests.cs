/*
 * Checks the signed-in shell: dashboard charts and the month switch, every sidebar entry, keeping
 * the collapsed sidebar, and the theme switch being saved. xUnit runs InitializeAsync before each
 * test. It shows the main window, signs in only when the shell is not already current, and selects
 * the first sidebar item. Tests call Dispatcher.UIThread.RunJobs after each change so queued UI
 * work completes before the assertions read the visual tree.
 */
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP;
using SmartLedgerAPP.Features.Dashboard;
using SmartLedgerAPP.Features.Reusable.Charts;
using SmartLedgerAPP.Features.Shell;
using SmartLedgerAPP.Helpers;
using static Desktop.Tests.AppSession;

namespace Desktop.Tests;

/// <summary>The shell after one sign-in: dashboard, sidebar, header theme switch.</summary>
public class ShellTests : IAsyncLifetime
{
    /// <summary>
    /// Assigned in InitializeAsync before any test body runs.
    /// </summary>
    private Window _window = null!;

    public async Task InitializeAsync()
    {
        _window = ShowMainWindow();
        // Another test in the same process may already have signed in and left the shell current.
        if (Navigation.CurrentView is not LoggedInShellViewModel)
        {
            var (username, password) = await ApiServer.AddUserAsync();
            await SignInAsync(username, password);
        }
        // The first sidebar item is expected to be the dashboard, which the dashboard test
        // asserts.
        Shell.SelectedSidebarItem = Shell.SidebarItems[0];
        Dispatcher.UIThread.RunJobs();
    }

    public Task DisposeAsync() => Task.CompletedTask;

    [Avalonia.Headless.XUnit.AvaloniaFact]
    public void Dashboard_draws_its_charts_for_the_headers_year_and_month()
    {
        var dashboard = Assert.IsType<DashboardViewModel>(Shell.CurrentSubPage);
        var header = Shell.Header;
        Assert.True(header.IsDashboard);
        // Every plot must have something drawn, and the next line requires exactly two plots.
        Assert.All(_window.GetVisualDescendants().OfType<ScottPlot.Avalonia.AvaPlot>(), plot => Assert.NotEmpty(plot.Plot.GetPlottables()));
        Assert.Equal(2, _window.GetVisualDescendants().OfType<ScottPlot.Avalonia.AvaPlot>().Count());

        var before = dashboard.TownshipSalesChart;
        // Picks any month other than the selected one. First throws if MonthOptions has no other
        // month.
        header.SelectedMonth = header.MonthOptions.First(m => m.Value != header.SelectedMonth.Value);
        Dispatcher.UIThread.RunJobs();
        // A new chart object must replace the old one after the month changes.
        Assert.NotSame(before, dashboard.TownshipSalesChart);
        // Every stat card's AsOfDate must fall in the newly selected month.
        Assert.All(dashboard.StatCards, card => Assert.Equal(header.SelectedMonth.Value, card.AsOfDate.Month));
    }

    [Avalonia.Headless.XUnit.AvaloniaFact]
    public void Each_sidebar_entry_opens_its_page_and_the_collapsed_sidebar_is_remembered()
    {
        foreach (var item in Shell.SidebarItems)
        {
            Shell.SelectedSidebarItem = item;
            Dispatcher.UIThread.RunJobs();
            Assert.Equal(item.Title, Shell.Header.PageTitle);
            // Some UserControl must be bound to the current sub-page, and no text may start with
            // "Not Found".
            Assert.Contains(_window.GetVisualDescendants().OfType<Control>(), c => c.DataContext == Shell.CurrentSubPage && c is UserControl);
            Assert.DoesNotContain(_window.GetVisualDescendants().OfType<TextBlock>(), t => t.Text?.StartsWith("Not Found") == true);
        }

        var collapsed = Shell.IsSidebarCollapsed;
        Shell.ToggleSidebarCommand.Execute(null);
        // The shell resolved from the container must report the toggled collapse state.
        var nextShell = App.Current.Services.GetRequiredService<LoggedInShellViewModel>();
        Assert.Equal(!collapsed, nextShell.IsSidebarCollapsed);
        // Toggling again restores the starting state for later tests.
        Shell.ToggleSidebarCommand.Execute(null);
    }

    [Avalonia.Headless.XUnit.AvaloniaFact]
    public void Theme_switch_recolours_the_pages_and_is_applied_again_at_the_next_start()
    {
        // The shell view's background brush is compared with the palette colour for each theme.
        var surface = _window.GetVisualDescendants().OfType<LoggedInShellView>().Single();
        try
        {
            Shell.Header.SetDarkThemeCommand.Execute(null);
            Dispatcher.UIThread.RunJobs();
            Assert.Equal(ThemeVariant.Dark, Application.Current!.ActualThemeVariant);
            Assert.Equal(PaletteColor("palette-surface", ThemeVariant.Dark), ((ISolidColorBrush)surface.Background!).Color);

            // The next start: App applies what ThemeManager saved.
            Application.Current.RequestedThemeVariant = ThemeVariant.Light;
            // The requested theme was just reset to Light; applying the saved theme must bring
            // back Dark.
            ThemeManager.ApplySavedTheme();
            Assert.Equal(ThemeVariant.Dark, Application.Current.RequestedThemeVariant);
        }
        finally
        {
            // Switches back to light even when an assertion fails, so later tests start in the
            // light theme.
            Shell.Header.SetLightThemeCommand.Execute(null);
        }
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(PaletteColor("palette-surface", ThemeVariant.Light), ((ISolidColorBrush)surface.Background!).Color);
    }

    private static Color PaletteColor(string key, ThemeVariant variant) =>
        Application.Current!.TryGetResource(key, variant, out var value) ? (Color)value! : default;
}
