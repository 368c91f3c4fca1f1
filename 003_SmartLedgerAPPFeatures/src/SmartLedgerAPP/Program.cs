/*
 * Entry point that starts Avalonia with the classic desktop lifetime, using App, platform
 * detection, the Inter font, trace logging and Skia rendering.
 */
using System;
using Avalonia;

namespace SmartLedgerAPP;

internal sealed class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    public static AppBuilder BuildAvaloniaApp()
    {
        return AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace()
            .UseSkia();
    }
}
