global using static Desktop.Tests.ListSteps;
using Avalonia.Controls;
using Avalonia.Threading;
using Avalonia.VisualTree;
using CommunityToolkit.Mvvm.Input;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.Features.Shell;

namespace Desktop.Tests;

/// <summary>The steps the tab tests share: search a list, press a form's button, wait for the UI thread.</summary>
public static class ListSteps
{
    /// <summary>
    /// Shows the page in a window, selects tab <paramref name="index"/> and waits for its list (shown by the view
    /// locator inside the list frame) to load; returns the list.
    /// </summary>
    public static async Task<DataListViewModel<TItem>> OpenListTab<TList, TItem>(UserControl view, IList<SubTabItem> tabs,
        Action<SubTabItem> select, int index, Func<TList, DataListViewModel<TItem>> grid)
    {
        var window = new Window { Width = 1400, Height = 900, Content = view };
        window.Show();
        select(tabs[index]);
        Dispatcher.UIThread.RunJobs();
        var list = grid(Assert.IsType<TList>(tabs[index].Content));
        await Until(() => !list.IsLoading && list.EmptyMessage != string.Empty, "first load");
        var frame = window.GetVisualDescendants().OfType<DataListView>().Single();
        Assert.Equal(typeof(TList).Name.Replace("ViewModel", "View"), frame.GetVisualAncestors().OfType<UserControl>().First().GetType().Name);
        Assert.Same(list, frame.GridContext);
        return list;
    }

    /// <summary>Searches the list for <paramref name="text"/> and returns the one row that matches.</summary>
    public static async Task<TItem> Find<TItem>(DataListViewModel<TItem> grid, string text, Func<TItem, bool> match)
    {
        await Until(() => !grid.IsLoading, "list idle");
        grid.SearchText = text;
        await grid.SearchCommand.ExecuteAsync(null);
        return Assert.Single(grid.Items, r => match(r));
    }

    /// <summary>Searches the list for <paramref name="text"/> and expects no row.</summary>
    public static async Task Gone<TItem>(DataListViewModel<TItem> grid, string text)
    {
        await Until(() => !grid.IsLoading, "list idle");
        grid.SearchText = text;
        await grid.SearchCommand.ExecuteAsync(null);
        Assert.Empty(grid.Items);
        Assert.True(grid.IsEmpty);
    }

    /// <summary>Shows the form, presses its primary button and expects the form to close (saved).</summary>
    public static async Task Submit(Window form)
    {
        form.Show();
        await Run(Button(form, "btn-primary"));
        Assert.False(form.IsVisible, "the form stays open: " + ErrorOf(form));
    }

    public static Button Button(Window window, string styleClass)
    {
        Dispatcher.UIThread.RunJobs();
        return window.GetVisualDescendants().OfType<Button>().First(b => b.Classes.Contains(styleClass) && b.Command is not null);
    }

    public static async Task Run(Button button)
    {
        Assert.True(button.Command!.CanExecute(button.CommandParameter));
        if (button.Command is IAsyncRelayCommand command) await command.ExecuteAsync(button.CommandParameter);
        else button.Command.Execute(button.CommandParameter);
        Dispatcher.UIThread.RunJobs();
    }

    public static object? ErrorOf(Window form) => form.DataContext?.GetType().GetProperty("ErrorMessage")?.GetValue(form.DataContext);

    public static async Task Until(Func<bool> done, string what)
    {
        for (var i = 0; i < 200; i++)
        {
            Dispatcher.UIThread.RunJobs();
            if (done()) return;
            await Task.Delay(50);
        }
        Assert.Fail("timed out waiting for " + what);
    }
}
