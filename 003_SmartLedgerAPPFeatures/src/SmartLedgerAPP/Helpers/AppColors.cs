using Avalonia;
using Avalonia.Media;

namespace SmartLedgerAPP.Helpers;

/// <summary>
/// Theme colours by short name ("accent", "text-muted", …): the current theme's color-{name}
/// resource. A name that is no such resource is read as a colour ("#1E88E5"); anything else is
/// transparent.
/// </summary>
public static class AppColors
{
    public static Color Color(string name)
    {
        var app = Application.Current;
        if (app is not null && app.TryGetResource("color-" + name, app.ActualThemeVariant, out var value))
        {
            if (value is ISolidColorBrush brush)
                return brush.Color;
            if (value is Color color)
                return color;
        }
        return Avalonia.Media.Color.TryParse(name, out var parsed) ? parsed : Colors.Transparent;
    }

    public static IBrush Brush(string name) => new SolidColorBrush(Color(name));
}
