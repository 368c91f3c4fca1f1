/*
 * Turning on the attached flag hooks a pointer-press handler on a TextBlock cell. A right-click on
 * a cell with a real value opens a one-item context menu, and its item puts that value on the
 * cell's clipboard. The value comes from CellText.GetSourceText, so the copy keeps the raw line
 * breaks that the rendered Text may have joined.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;

namespace SmartLedgerAPP.Features.Reusable.DataList;

/// <summary>
/// Lets a data-list cell be copied: a right-click shows a small menu with a
/// "Copy" action that places the cell's underlying (un-wrapped) text on the
/// system clipboard.
/// </summary>
public static class CellCopy
{
    private const string CopyMenuText = "ကူးယူရန်";

    public static readonly AttachedProperty<bool> IsEnabledProperty =
        AvaloniaProperty.RegisterAttached<TextBlock, bool>("IsEnabled", typeof(CellCopy), false);

    public static void SetIsEnabled(TextBlock t, bool v) => t.SetValue(IsEnabledProperty, v);

    public static bool GetIsEnabled(TextBlock t) => t.GetValue(IsEnabledProperty);

    static CellCopy()
    {
        IsEnabledProperty.Changed.AddClassHandler<TextBlock>((TextBlock t, AvaloniaPropertyChangedEventArgs e) =>
        {
            // Removing first keeps exactly one subscription however often the flag is set, and
            // none once it turns false.
            t.RemoveHandler(InputElement.PointerPressedEvent, OnPointerPressed);
            if (e.NewValue is true)
            {
                t.AddHandler(InputElement.PointerPressedEvent, OnPointerPressed, RoutingStrategies.Direct | RoutingStrategies.Bubble);
            }
        });
    }

    private static void OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Only right-clicks are handled; other presses pass through untouched.
        if (sender is not TextBlock cell || !e.GetCurrentPoint(cell).Properties.IsRightButtonPressed)
        {
            return;
        }

        // Zero-width spaces are stripped and whitespace is trimmed, so the copied text has no
        // invisible break marks.
        var value = CellText.GetSourceText(cell)?.Replace("\u200B", string.Empty).Trim();

        // An empty value or the null-placeholder dash gets no menu, and the press is not marked
        // handled.
        if (string.IsNullOrEmpty(value) || value == "-")
        {
            return;
        }

        // Marking the press handled stops it bubbling further once the menu is shown.
        e.Handled = true;

        var copy = new MenuItem { Header = CopyMenuText };
        // The value is captured at right-click time; if no clipboard is available, the click does
        // nothing.
        copy.Click += async (_, _) =>
        {
            if (TopLevel.GetTopLevel(cell)?.Clipboard is { } clipboard)
            {
                await clipboard.SetTextAsync(value);
            }
        };

        var menu = new ContextMenu { ItemsSource = new[] { copy } };

        menu.Open(cell);
    }
}
