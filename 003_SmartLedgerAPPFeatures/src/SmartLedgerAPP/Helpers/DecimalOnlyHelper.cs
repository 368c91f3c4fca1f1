using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace SmartLedgerAPP.Helpers;

/// <summary>
/// DecimalOnlyHelper.IsEnabled="True" on a TextBox or NumericUpDown lets only digits and a single
/// decimal point be typed into it.
/// </summary>
public static class DecimalOnlyHelper
{
    public static readonly AttachedProperty<bool> IsEnabledProperty =
        AvaloniaProperty.RegisterAttached<InputElement, bool>("IsEnabled", typeof(DecimalOnlyHelper));

    static DecimalOnlyHelper()
    {
        IsEnabledProperty.Changed.AddClassHandler<InputElement>((element, e) =>
        {
            element.RemoveHandler(InputElement.TextInputEvent, OnTextInput);
            if (e.NewValue is true)
                element.AddHandler(InputElement.TextInputEvent, OnTextInput, RoutingStrategies.Tunnel);
        });
    }

    public static bool GetIsEnabled(AvaloniaObject element) => element.GetValue(IsEnabledProperty);

    public static void SetIsEnabled(AvaloniaObject element, bool value) => element.SetValue(IsEnabledProperty, value);

    private static void OnTextInput(object? sender, TextInputEventArgs e)
    {
        if (string.IsNullOrEmpty(e.Text))
            return;
        // The box typed into is the event's source (a NumericUpDown's inner TextBox too); the
        // selection is replaced by the input, so a selected point does not count.
        var box = e.Source as TextBox ?? sender as TextBox;
        var kept = box?.Text ?? string.Empty;
        if (box is not null && box.SelectionStart != box.SelectionEnd)
        {
            var start = System.Math.Min(box.SelectionStart, box.SelectionEnd);
            kept = kept.Remove(start, System.Math.Abs(box.SelectionEnd - box.SelectionStart));
        }
        var points = kept.Count(c => c == '.') + e.Text.Count(c => c == '.');
        if (!e.Text.All(c => char.IsAsciiDigit(c) || c == '.') || points > 1)
            e.Handled = true;
    }
}
