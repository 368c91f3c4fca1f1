/*
 * Attached property that, when set true on an input element, hooks a tunnelling text-input handler
 * which cancels any typed text containing a character other than ASCII 0-9. Tunnelling runs it
 * before the box's own handler, so marking the event handled keeps the text out.
 */
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace SmartLedgerAPP.Helpers;

/// <summary>
/// DigitsOnlyHelper.IsEnabled="True" on a TextBox or NumericUpDown lets only the digits 0-9 be
/// typed into it.
/// </summary>
public static class DigitsOnlyHelper
{
    public static readonly AttachedProperty<bool> IsEnabledProperty =
        AvaloniaProperty.RegisterAttached<InputElement, bool>("IsEnabled", typeof(DigitsOnlyHelper));

    static DigitsOnlyHelper()
    {
        IsEnabledProperty.Changed.AddClassHandler<InputElement>((element, e) =>
        {
            // Removing first means setting true twice never adds a second handler, and setting
            // false leaves none.
            element.RemoveHandler(InputElement.TextInputEvent, OnTextInput);
            if (e.NewValue is true)
                element.AddHandler(InputElement.TextInputEvent, OnTextInput, RoutingStrategies.Tunnel);
        });
    }

    public static bool GetIsEnabled(AvaloniaObject element) => element.GetValue(IsEnabledProperty);

    public static void SetIsEnabled(AvaloniaObject element, bool value) => element.SetValue(IsEnabledProperty, value);

    private static void OnTextInput(object? sender, TextInputEventArgs e)
    {
        // Empty input passes; input such as "12a" is rejected as a whole, not filtered.
        if (!string.IsNullOrEmpty(e.Text) && !e.Text.All(char.IsAsciiDigit))
            e.Handled = true;
    }
}
