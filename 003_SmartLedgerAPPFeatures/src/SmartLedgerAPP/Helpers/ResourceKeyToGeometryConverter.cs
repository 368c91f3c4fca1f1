/*
 * One-way binding converter that looks a string key up in the application's resources for the
 * active theme and passes on only a Geometry.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace SmartLedgerAPP.Helpers;

/// <summary>Turns a resource key ("IconNavDashboard", …) into the Geometry the application defines under it.</summary>
public sealed class ResourceKeyToGeometryConverter : IValueConverter
{
    /// <summary>
    /// Shared instance for bindings that name the converter statically; the converter holds no
    /// state.
    /// </summary>
    public static readonly ResourceKeyToGeometryConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var app = Application.Current;
        if (value is string key && !string.IsNullOrWhiteSpace(key) && app is not null &&
            app.TryGetResource(key, app.ActualThemeVariant, out var resource) && resource is Geometry geometry)
            return geometry;
        // A blank key, missing resource, non-geometry resource or no running application all give
        // null.
        return null;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
