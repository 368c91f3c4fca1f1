using System;
using System.IO;
using Avalonia;
using Avalonia.Styling;

namespace SmartLedgerAPP.Helpers;

/// <summary>
/// Light/Dark choice, kept in the user's application data so the next start opens in the same
/// theme.
/// </summary>
public static class ThemeManager
{
    private static readonly string SettingPath =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SmartLedgerAPP", "theme");

    /// <summary>Applies the saved theme; without one the theme App.axaml requests stays.</summary>
    public static void ApplySavedTheme()
    {
        if (Application.Current is null || !File.Exists(SettingPath))
            return;
        var saved = File.ReadAllText(SettingPath).Trim();
        if (saved == ThemeVariant.Dark.Key.ToString())
            Application.Current.RequestedThemeVariant = ThemeVariant.Dark;
        else if (saved == ThemeVariant.Light.Key.ToString())
            Application.Current.RequestedThemeVariant = ThemeVariant.Light;
    }

    public static bool IsDark => Application.Current?.ActualThemeVariant == ThemeVariant.Dark;

    /// <summary>The header's Light/Dark switch: applies the theme now and saves it for the next start.</summary>
    public static void SetTheme(ThemeVariant variant)
    {
        if (Application.Current is null)
            return;
        Application.Current.RequestedThemeVariant = variant;
        Directory.CreateDirectory(Path.GetDirectoryName(SettingPath)!);
        File.WriteAllText(SettingPath, variant.Key.ToString());
    }
}
