/*
 * An AutoCompleteBox that matches by substring and lists every item while the box is empty. It
 * opens its drop-down when it gets focus or on any pointer press. DisplayMemberPath sets the
 * member used for matching, for the selected text and for each item's row. When the path is blank,
 * both the binding and the template are cleared and items show their default text.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;

namespace SmartLedgerAPP.Features.Reusable;

public class SearchableSelect : AutoCompleteBox
{
    public static readonly StyledProperty<string?> DisplayMemberPathProperty =
        AvaloniaProperty.Register<SearchableSelect, string?>(nameof(DisplayMemberPath));

    public string? DisplayMemberPath
    {
        get => GetValue(DisplayMemberPathProperty);
        set => SetValue(DisplayMemberPathProperty, value);
    }

    static SearchableSelect()
    {
        DisplayMemberPathProperty.Changed.AddClassHandler<SearchableSelect>((control, _) =>
        {
            control.ApplyDisplayMemberPath();
        });
    }

    public SearchableSelect()
    {
        // A prefix length of 0 lets the drop-down open with no typed text, and with completion
        // off, typing is never auto-filled.
        FilterMode = AutoCompleteFilterMode.Contains;
        MinimumPrefixLength = 0;
        IsTextCompletionEnabled = false;
        MaxDropDownHeight = 280;
        // The tunnel route runs this before inner parts can handle the press, so clicking an
        // already focused box still reopens the list.
        AddHandler(PointerPressedEvent, OnAnyPointerPressed, RoutingStrategies.Tunnel);
    }

    /// <summary>
    /// Uses the AutoCompleteBox theme and template rather than looking for ones keyed to this
    /// subclass.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(AutoCompleteBox);

    protected override void OnGotFocus(GotFocusEventArgs e)
    {
        base.OnGotFocus(e);
        OpenDropDown();
    }

    private void OnAnyPointerPressed(object? sender, PointerPressedEventArgs e) => OpenDropDown();

    private void OpenDropDown()
    {
        // Nothing happens without items or when the list is already open.
        if (ItemsSource == null || IsDropDownOpen)
        {
            return;
        }

        // Posting defers the open until pending input has been processed; the focus check stops
        // the list opening if focus has moved elsewhere in the meantime.
        Dispatcher.UIThread.Post(() =>
        {
            if (IsKeyboardFocusWithin)
            {
                IsDropDownOpen = true;
            }
        }, DispatcherPriority.Input);
    }

    private void ApplyDisplayMemberPath()
    {
        var path = DisplayMemberPath;

        if (string.IsNullOrWhiteSpace(path))
        {
            ValueMemberBinding = null;
            ItemTemplate = null;
            return;
        }

        // The same path drives both the text matching and the text shown after a selection.
        ValueMemberBinding = new Binding(path);

        // Each row is a TextBlock bound to the path with character trimming; passing true lets the
        // built controls be recycled.
        ItemTemplate = new FuncDataTemplate<object>((_, _) =>
        {
            var textBlock = new TextBlock();
            textBlock[!TextBlock.TextProperty] = new Binding(path);
            textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
            return textBlock;
        }, true);
    }
}
