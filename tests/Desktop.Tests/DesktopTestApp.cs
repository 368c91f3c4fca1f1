using Avalonia;
using Avalonia.Headless;
using SmartLedgerAPP;

[assembly: AvaloniaTestApplication(typeof(Desktop.Tests.DesktopTestApp))]

namespace Desktop.Tests;

/// <summary>The program's own App as Program builds it, on the headless platform.</summary>
public static class DesktopTestApp
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>()
        .UseSkia()
        .WithInterFont()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });
}
