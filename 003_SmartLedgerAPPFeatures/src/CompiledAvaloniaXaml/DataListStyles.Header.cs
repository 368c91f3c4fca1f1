/*
 * Registers the visual styles for the header area into the given Styles collection. It covers a
 * base and a disabled look for every ComboBox, a flat "header-icon" button, a compact
 * "header-period" ComboBox, and a rounded theme switcher whose option buttons recolor on hover and
 * selection. Rules are appended in order, and most colors are dynamic resource keys, so they
 * follow the active resource dictionary and update when it changes. Hover and selected colors
 * target named parts inside control templates rather than the controls themselves. The
 * serviceProvider argument is not read.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml

{
    public partial class DataListStyles
    {
        /// <summary>
        /// Order matters: when two added styles match the same control and set the same property,
        /// the one added later wins. That is why the hover and "selected" rules come after the
        /// plain class rules they refine.
        /// </summary>
        public static void PopulateHeaderStyles(IServiceProvider serviceProvider, Styles rootInstance)
        {
            // Matches every ComboBox in scope, including "header-period" ones, whose later rule
            // replaces this padding, the 42 minimum height and the border. The color 0x00FFFFFF
            // has a zero alpha byte, so the border brush is fully transparent.
            rootInstance.Add(new Style(x => x.OfType<ComboBox>())
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("color-surface")),
                    new Setter(TemplatedControl.BorderBrushProperty, new ImmutableSolidColorBrush(0x00FFFFFFu)),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(12d, 8d, 12d, 8d)),
                    new Setter(Layoutable.MinHeightProperty, 42d),
                }
            });

            // Opacity 1 cancels the usual dimming of a disabled control. The text and surface
            // colors keep it readable, and the border switches to the stronger border brush.
            rootInstance.Add(new Style(x => x.OfType<ComboBox>().Class(":disabled"))
            {
                Setters =
                {
                    new Setter(Visual.OpacityProperty, 1d),
                    new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("color-surface")),
                    new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("color-text")),
                    new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("color-border-strong")),
                }
            });

            // Plain "header-icon" buttons get the surface fill and no border, so only the hover
            // rule below makes them stand out.
            rootInstance.Add(new Style(x => x.OfType<Button>().Class("header-icon"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("color-surface")),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0d, 0d, 0d, 0d)),
                }
            });

            // The hover fill is set on the template part named PART_ContentPresenter, so it only
            // shows if the button's template contains a ContentPresenter with that name.
            rootInstance.Add(new Style(x => x.OfType<Button>().Class("header-icon").Class(":pointerover").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"))
            {
                Setters =
                {
                    new Setter(ContentPresenter.BackgroundProperty, new DynamicResourceExtension("color-accent-subtle")),
                }
            });

            // Compact period picker. MinHeight 0 lifts the 42 minimum from the base ComboBox rule,
            // so the fixed Height of 26 can take effect. The horizontal padding of 6 replaces the
            // base value of 12.
            rootInstance.Add(new Style(x => x.OfType<ComboBox>().Class("header-period"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu)),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0d, 0d, 0d, 0d)),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(6d, 0d, 6d, 0d)),
                    new Setter(Layoutable.MinHeightProperty, 0d),
                    new Setter(Layoutable.HeightProperty, 26d),
                    new Setter(TemplatedControl.FontSizeProperty, 15d),
                    new Setter(TemplatedControl.FontWeightProperty, FontWeight.Bold),
                    new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("color-text")),
                    new Setter(ComboBox.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                    new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)),
                }
            });

            // Clears the fill and border of the template's Border named "Background". The picker
            // reads as plain bold text until it is hovered.
            rootInstance.Add(new Style(x => x.OfType<ComboBox>().Class("header-period").Template().OfType<Border>().Name("Background"))
            {
                Setters =
                {
                    new Setter(Border.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu)),
                    new Setter(Border.BorderThicknessProperty, new Thickness(0d, 0d, 0d, 0d)),
                }
            });

            // On hover, the same template border gets the strong surface color. This is the only
            // visible box the picker ever shows.
            rootInstance.Add(new Style(x => x.OfType<ComboBox>().Class("header-period").Class(":pointerover").Template().OfType<Border>().Name("Background"))
            {
                Setters =
                {
                    new Setter(Border.BackgroundProperty, new DynamicResourceExtension("color-surface-strong")),
                }
            });

            // Keeps the dropdown arrow the same color as the picker's text.
            rootInstance.Add(new Style(x => x.OfType<ComboBox>().Class("header-period").Template().OfType<PathIcon>().Name("DropDownGlyph"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("color-text")),
                }
            });

            // Items in the list go back to 14 and normal weight, so only the closed picker shows
            // the 15 bold text.
            rootInstance.Add(new Style(x => x.OfType<ComboBox>().Class("header-period").Descendant().OfType<ComboBoxItem>())
            {
                Setters =
                {
                    new Setter(TemplatedControl.FontSizeProperty, 14d),
                    new Setter(TemplatedControl.FontWeightProperty, FontWeight.Normal),
                }
            });

            // Pill-shaped container for the theme buttons, with a radius of 16, a padding of 2 and
            // a 4 right margin that keeps it off the next header element.
            rootInstance.Add(new Style(x => x.OfType<Border>().Class("theme-switcher"))
            {
                Setters =
                {
                    new Setter(Border.BackgroundProperty, new DynamicResourceExtension("color-surface-muted")),
                    new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("color-border")),
                    new Setter(Border.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 1d)),
                    new Setter(Border.CornerRadiusProperty, new CornerRadius(16d, 16d, 16d, 16d)),
                    new Setter(Decorator.PaddingProperty, new Thickness(2d, 2d, 2d, 2d)),
                    new Setter(Layoutable.MarginProperty, new Thickness(0d, 0d, 4d, 0d)),
                    new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
                }
            });

            // Each option is 26 high with a radius of 13, which is half its height, so its ends
            // are fully round. Inside the switcher, 26 plus 2 padding on each side plus a 1 border
            // on each side gives 32, whose half is the switcher's radius of 16, so the curves line
            // up.
            rootInstance.Add(new Style(x => x.OfType<Button>().Class("theme-option"))
            {
                Setters =
                {
                    new Setter(Layoutable.WidthProperty, 28d),
                    new Setter(Layoutable.HeightProperty, 26d),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(0d, 0d, 0d, 0d)),
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(13d, 13d, 13d, 13d)),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0d, 0d, 0d, 0d)),
                    new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)),
                    new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                    new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                }
            });

            // The presenter is transparent by default, so an unselected, unhovered option shows
            // only its icon on the switcher's muted surface.
            rootInstance.Add(new Style(x => x.OfType<Button>().Class("theme-option").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"))
            {
                Setters =
                {
                    new Setter(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu)),
                }
            });

            // Icons are fixed at 14 by 14 and drawn in the secondary text color until hovered or
            // selected.
            rootInstance.Add(new Style(x => x.OfType<Button>().Class("theme-option").Descendant().OfType<PathIcon>())
            {
                Setters =
                {
                    new Setter(Layoutable.WidthProperty, 14d),
                    new Setter(Layoutable.HeightProperty, 14d),
                    new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("color-text-secondary")),
                }
            });

            // Hover fill for an option, applied to the same named presenter as the default fill
            // above.
            rootInstance.Add(new Style(x => x.OfType<Button>().Class("theme-option").Class(":pointerover").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"))
            {
                Setters =
                {
                    new Setter(ContentPresenter.BackgroundProperty, new DynamicResourceExtension("color-surface-strong")),
                }
            });

            // A hovered option's icon switches to the full text color.
            rootInstance.Add(new Style(x => x.OfType<Button>().Class("theme-option").Class(":pointerover").Descendant().OfType<PathIcon>())
            {
                Setters =
                {
                    new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("color-text")),
                }
            });

            // "selected" has no colon, so it is a style class that other code must add to or
            // remove from the button's Classes, not a pseudo-class. Because this rule is added
            // after the hover rule, the accent fill wins when a selected option is also hovered.
            rootInstance.Add(new Style(x => x.OfType<Button>().Class("theme-option").Class("selected").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"))
            {
                Setters =
                {
                    new Setter(ContentPresenter.BackgroundProperty, new DynamicResourceExtension("color-accent")),
                }
            });

            // The icon of the selected option uses the on-accent text color so it stays legible
            // over the accent fill. Being added last, it overrides the hover icon color.
            rootInstance.Add(new Style(x => x.OfType<Button>().Class("theme-option").Class("selected").Descendant().OfType<PathIcon>())
            {
                Setters =
                {
                    new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("color-text-on-accent")),
                }
            });
        }
    }
}
