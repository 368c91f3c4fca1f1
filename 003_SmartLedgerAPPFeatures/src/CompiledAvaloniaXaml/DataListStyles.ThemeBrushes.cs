/*
 * Builds the theme brushes for the data-list styles from named palette resources, resolved through
 * the caller's service provider. Each method creates a new brush on every call and looks up one or
 * more keys with StaticResourceExtension. A value is copied onto the brush only when the lookup
 * gives the expected type: a Color for colors and a double for opacities. The methods share no
 * state and need no call order, so each brush can be built on its own and on demand. Most methods
 * build solid brushes from one color, some with an opacity, and two build gradients from several
 * palette colors.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Animation;
using System;
using Avalonia.Styling;
using Avalonia.Data;
using Avalonia.Metadata;
using Avalonia.Platform;
using Avalonia.Media;
using Avalonia.Markup.Xaml.MarkupExtensions;

#nullable disable
namespace CompiledAvaloniaXaml
{
    public partial class DataListStyles
    {
        private partial class ThemeBrushes
        {
            /// <summary>
            /// Returns a new solid brush per call, so two consumers never share one instance; the
            /// palette-warning lookup sets its color and nothing else is changed.
            /// </summary>
            public static object BuildWarningBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                // The pattern match rejects null and any result that is not a Color, such as a
                // brush stored under the same key. In that case the brush keeps its default color
                // rather than failing.
                if (new StaticResourceExtension("palette-warning").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                return parent;
            }

            /// <summary>
            /// Built the same way as BuildWarningBrush but from its own subtle key, so the two
            /// warning shades can be changed separately in the palette.
            /// </summary>
            public static object BuildWarningSubtleBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-warning-subtle").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                return parent;
            }

            public static object BuildInfoBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-info").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                return parent;
            }

            /// <summary>
            /// No opacity is applied here, so any dimming from the overlay must already be in the
            /// alpha of the palette-overlay color.
            /// </summary>
            public static object BuildOverlayBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-overlay").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                return parent;
            }

            /// <summary>
            /// Takes its color from the strong border entry and its opacity from a separate
            /// resource, so header lines can be made lighter without touching the shared color.
            /// </summary>
            public static object BuildTableHeaderLineBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-border-strong").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                // Only a boxed double matches here. An opacity resource stored as an integer or
                // float fails the pattern and the brush keeps its default opacity. Color and
                // opacity are checked separately, so one can apply while the other is skipped.
                if (new StaticResourceExtension("table-header-line-opacity").ProvideValue(serviceProvider) is double opacity)
                {
                    parent.Opacity = opacity;
                }
                return parent;
            }

            public static object BuildTableBodyLineBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-border-strong").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                // Differs from the header line only in this opacity key, so header and body lines
                // share a hue and can differ only in strength.
                if (new StaticResourceExtension("table-body-line-opacity").ProvideValue(serviceProvider) is double opacity)
                {
                    parent.Opacity = opacity;
                }
                return parent;
            }

            /// <summary>
            /// Unlike the header and body line brushes, it starts from the regular border color
            /// rather than the strong one, then applies its own opacity resource.
            /// </summary>
            public static object BuildTableRowLineBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-border").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                if (new StaticResourceExtension("table-row-line-opacity").ProvideValue(serviceProvider) is double opacity)
                {
                    parent.Opacity = opacity;
                }
                return parent;
            }

            public static object BuildStrongBorderFadedBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-border-strong").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                // The opacity is fixed here rather than read from a resource. Brush opacity scales
                // the color's alpha: a fully opaque palette color renders at 35 percent, and a
                // color already at 50 percent alpha renders at about 17.5 percent.
                parent.Opacity = 0.35;
                return parent;
            }

            public static object BuildSurfaceFadedBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-surface").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                // Uses the same fixed-opacity approach at 0.55, so an opaque surface color shows
                // at 55 percent and lets content beneath it show through.
                parent.Opacity = 0.55;
                return parent;
            }

            public static object BuildHorizontalAccentGradient(IServiceProvider serviceProvider)
            {
                var parent = new LinearGradientBrush();
                // Relative points are fractions of the painted element's bounds, so (0,0) to (1,0)
                // runs left to right at any width with no vertical change. A 300-pixel-wide cell
                // blends across all 300 pixels.
                parent.StartPoint = new RelativePoint(0.0, 0.0, RelativeUnit.Relative);
                parent.EndPoint = new RelativePoint(1.0, 0.0, RelativeUnit.Relative);

                // Each stop gets its color only if its resource is a Color. A failed lookup leaves
                // that stop at its default color while the other stop still applies.
                var startStop = new GradientStop { Offset = 0.0 };
                if (new StaticResourceExtension("palette-accent-subtle").ProvideValue(serviceProvider) is Color startColor)
                {
                    startStop.Color = startColor;
                }
                parent.GradientStops.Add(startStop);

                var endStop = new GradientStop { Offset = 1.0 };
                if (new StaticResourceExtension("palette-surface-muted").ProvideValue(serviceProvider) is Color endColor)
                {
                    endStop.Color = endColor;
                }
                parent.GradientStops.Add(endStop);

                return parent;
            }

            /// <summary>
            /// Builds a three-stop vertical gradient that moves through the surface palette from
            /// plain, through muted, to strong.
            /// </summary>
            public static object BuildVerticalSurfaceGradient(IServiceProvider serviceProvider)
            {
                var parent = new LinearGradientBrush();
                parent.StartPoint = new RelativePoint(0.0, 0.0, RelativeUnit.Relative);
                // Start and end share x = 0, so the gradient changes only from top to bottom and
                // each horizontal row is one color.
                parent.EndPoint = new RelativePoint(0.0, 1.0, RelativeUnit.Relative);

                var startStop = new GradientStop { Offset = 0.0 };
                if (new StaticResourceExtension("palette-surface").ProvideValue(serviceProvider) is Color startColor)
                {
                    startStop.Color = startColor;
                }
                parent.GradientStops.Add(startStop);

                // Stops are added in rising offset order. With the middle stop at 0.35, an element
                // 200 pixels tall blends surface into muted over the first 70 pixels and muted
                // into strong over the remaining 130.
                var middleStop = new GradientStop { Offset = 0.35 };
                if (new StaticResourceExtension("palette-surface-muted").ProvideValue(serviceProvider) is Color middleColor)
                {
                    middleStop.Color = middleColor;
                }
                parent.GradientStops.Add(middleStop);

                var endStop = new GradientStop { Offset = 1.0 };
                if (new StaticResourceExtension("palette-surface-strong").ProvideValue(serviceProvider) is Color endColor)
                {
                    endStop.Color = endColor;
                }
                parent.GradientStops.Add(endStop);

                return parent;
            }

            /// <summary>
            /// Reads the same key as BuildAccentTintBrush, so the two give equal colors but
            /// separate brush objects. A change to palette-accent-subtle affects both, and also the
            /// start of BuildHorizontalAccentGradient.
            /// </summary>
            public static object BuildAccentSubtleBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-accent-subtle").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                return parent;
            }

            /// <summary>
            /// The palette-surface color also feeds BuildSurfaceFadedBrush and the top of
            /// BuildVerticalSurfaceGradient, so editing that resource shifts all three together.
            /// </summary>
            public static object BuildSurfaceBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-surface").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                return parent;
            }

            public static object BuildSurfaceMutedBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-surface-muted").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                return parent;
            }

            public static object BuildSurfaceStrongBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-surface-strong").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                return parent;
            }

            /// <summary>
            /// Also supplies the color for BuildTableRowLineBrush. This plain version sets no
            /// opacity, so it draws the border color at the palette color's own alpha.
            /// </summary>
            public static object BuildBorderBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-border").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                return parent;
            }

            /// <summary>
            /// palette-border-strong is read by four methods in this class, and this is the only
            /// one of them that leaves opacity untouched.
            /// </summary>
            public static object BuildBorderStrongBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-border-strong").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                return parent;
            }

            /// <summary>
            /// The text brushes follow the solid-brush pattern with no opacity, so any transparency
            /// must come from the palette color's own alpha.
            /// </summary>
            public static object BuildTextBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-text").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                return parent;
            }

            public static object BuildTextSecondaryBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-text-secondary").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                return parent;
            }

            public static object BuildTextMutedBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-text-muted").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                return parent;
            }

            /// <summary>
            /// Resolves its own palette key rather than deriving a contrast from the accent color,
            /// so text legibility on accent backgrounds depends on how the palette pairs the two
            /// values.
            /// </summary>
            public static object BuildTextOnAccentBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-text-on-accent").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                return parent;
            }

            public static object BuildAccentBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-accent").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                return parent;
            }

            public static object BuildAccentStrongBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-accent-strong").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                return parent;
            }

            public static object BuildAccentTintBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-accent-subtle").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                return parent;
            }

            /// <summary>
            /// Like the warning brushes at the top, the success brushes come as a full and a subtle
            /// variant, each bound to its own key with no opacity change.
            /// </summary>
            public static object BuildSuccessBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-success").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                return parent;
            }

            /// <summary>
            /// Like every method here it returns object, so callers must cast the result to a brush
            /// type before using brush members.
            /// </summary>
            public static object BuildSuccessSubtleBrush(IServiceProvider serviceProvider)
            {
                var parent = new SolidColorBrush();
                if (new StaticResourceExtension("palette-success-subtle").ProvideValue(serviceProvider) is Color color)
                {
                    parent.Color = color;
                }
                return parent;
            }
        }
    }
}
