/*
 * Builds the ControlTheme that styles every TimePicker using it. Colors are resolved as dynamic
 * resources from the given service provider, and the corner radius is resolved as a static
 * resource. The control template's content is produced lazily by Build_6 through a deferred
 * factory, which gets the same service provider. Nested styles then react to pseudo-classes on the
 * picker (pointer-over, focus-within, disabled, hasnotime, error) by recoloring the templated
 * button named PART_FlyoutButton, or the TextBlocks inside it.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml;

public partial class DataListStyles
{
    private partial class TimePickerTemplates
    {
        /// <summary>
        /// Tema do TimePicker: cores, borda, cantos arredondados e estados visuais.
        /// </summary>
        public static object BuildTimePickerTheme(IServiceProvider serviceProvider)
        {
            // Dynamic keeps each value tied to its key, so replacing a resource such as
            // "color-text" later recolors existing pickers. Static resolves once, when this method
            // runs, so a later change to "radius-datetimepicker" does not reach a theme that is
            // already built.
            object Dynamic(string key) => new DynamicResourceExtension(key).ProvideValue(serviceProvider);
            object Static(string key) => new StaticResourceExtension(key).ProvideValue(serviceProvider);

            // These setters are only theme defaults. A value set directly on a TimePicker
            // overrides any of them, for example a local MinWidth of 120 replaces the 160 here.
            var theme = new ControlTheme(typeof(TimePicker))
            {
                Setters =
                {
                    new Setter(TemplatedControl.ForegroundProperty, Dynamic("color-text")),
                    new Setter(TemplatedControl.BackgroundProperty, Dynamic("color-surface")),
                    new Setter(TemplatedControl.BorderBrushProperty, Dynamic("color-border")),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1)),
                    new Setter(TemplatedControl.CornerRadiusProperty, Static("radius-datetimepicker")),
                    new Setter(TemplatedControl.FontSizeProperty, 14d),
                    new Setter(Layoutable.MinHeightProperty, 40d),
                    new Setter(Layoutable.MinWidthProperty, 160d),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(0)),
                    new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
                    new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
                    new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
                    {
                        Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(Build_6, serviceProvider)
                    })
                },
                Children =
                {
                    new Style
                    {
                        // Nesting(null) stands for the themed TimePicker itself, so the
                        // pseudo-class is tested on the picker while the setter lands on the
                        // button inside its template. The error style comes after focus-within and
                        // sets the same BorderBrush, so a focused picker in error shows
                        // color-danger rather than color-accent.
                        Selector = Selectors.Nesting(null).Class(":pointerover").Template().OfType<Button>().Name("PART_FlyoutButton"),
                        Setters =
                        {
                            new Setter(TemplatedControl.BorderBrushProperty, Dynamic("color-border-strong"))
                        }
                    },
                    new Style
                    {
                        Selector = Selectors.Nesting(null).Class(":focus-within").Template().OfType<Button>().Name("PART_FlyoutButton"),
                        Setters =
                        {
                            new Setter(TemplatedControl.BorderBrushProperty, Dynamic("color-accent"))
                        }
                    },
                    new Style
                    {
                        Selector = Selectors.Nesting(null).Class(":disabled").Template().OfType<Button>().Name("PART_FlyoutButton"),
                        Setters =
                        {
                            new Setter(TemplatedControl.BackgroundProperty, Dynamic("color-surface-muted")),
                            new Setter(TemplatedControl.ForegroundProperty, Dynamic("color-text-muted"))
                        }
                    },
                    new Style
                    {
                        Selector = Selectors.Nesting(null).Class(":hasnotime").Template().OfType<Button>().Name("PART_FlyoutButton").Descendant().OfType<TextBlock>(),
                        Setters =
                        {
                            new Setter(TextBlock.ForegroundProperty, Dynamic("color-text-muted"))
                        }
                    },
                    new Style
                    {
                        Selector = Selectors.Nesting(null).Class(":error").Template().OfType<Button>().Name("PART_FlyoutButton"),
                        Setters =
                        {
                            new Setter(TemplatedControl.BorderBrushProperty, Dynamic("color-danger"))
                        }
                    }
                }
            };

            // Nothing here caches the result, so each call builds and returns a new ControlTheme.
            return theme;
        }
    }
}
