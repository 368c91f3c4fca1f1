using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.TextInput;
using Avalonia.Interactivity;

namespace SmartLedgerAPP.Helpers;

/// <summary>
/// Keeps the input method (Burmese keyboards compose through it) enabled in every TextBox as it
/// takes focus, whatever template or style the box has.
/// </summary>
public static class ImeCompositionHelper
{
    private static bool _registered;

    public static void Register()
    {
        if (_registered)
            return;
        _registered = true;
        InputElement.GotFocusEvent.AddClassHandler<TextBox>((textBox, _) =>
        {
            if (!InputMethod.GetIsInputMethodEnabled(textBox))
                InputMethod.SetIsInputMethodEnabled(textBox, true);
        }, RoutingStrategies.Bubble, handledEventsToo: true);
    }
}
