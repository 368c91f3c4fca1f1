using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;

namespace SmartLedgerAPP.Helpers;

/// <summary>
/// Ctrl+F in any window focuses the visible search box of the page (a TextBox with class
/// search-box or datalist-search) and selects its text.
/// </summary>
public static class SearchShortcut
{
    private static bool _registered;

    public static void Register()
    {
        if (_registered)
            return;
        _registered = true;
        InputElement.KeyDownEvent.AddClassHandler<TopLevel>((topLevel, e) =>
        {
            if (e.Key != Key.F || e.KeyModifiers != KeyModifiers.Control)
                return;
            var searchBox = topLevel.GetVisualDescendants().OfType<TextBox>().FirstOrDefault(box =>
                box.IsEffectivelyVisible && box.IsEffectivelyEnabled &&
                (box.Classes.Contains("search-box") || box.Classes.Contains("datalist-search")));
            if (searchBox is null)
                return;
            searchBox.Focus(NavigationMethod.Tab);
            searchBox.SelectAll();
            e.Handled = true;
        }, RoutingStrategies.Tunnel);
    }
}
