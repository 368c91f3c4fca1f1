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
        /// Adds the login screen's styles in list order. When two styles of equal specificity set
        /// the same property, the one added later wins, so reordering can change the result.
        /// </summary>
        public static void PopulateLoginStyles(System.IServiceProvider serviceProvider, Styles styles)
        {
            // OfType matches a control's style key exactly, so each of these classes takes effect
            // only on that exact type. A Grid carrying login-root would not match Panel.
            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(Panel)), "login-root"),
                new Setter(Panel.BackgroundProperty, Resource("color-surface-strong"))));

            // ClipToBounds keeps child content from drawing past the card's bounds.
            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(Border)), "login-card"),
                new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
                new Setter(Border.BackgroundProperty, Resource("color-surface")),
                new Setter(Visual.ClipToBoundsProperty, true),
                new Setter(Border.BoxShadowProperty, Resource("shadow-login-card"))));

            // A fixed width of 340 with 36 padding on each side leaves 268 for hero content. The
            // title and subtitle wrap there rather than widening the panel.
            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(Border)), "login-hero"),
                new Setter(Layoutable.WidthProperty, 340d),
                new Setter(Decorator.PaddingProperty, new Thickness(36d, 32d, 36d, 32d)),
                new Setter(Border.BackgroundProperty, Resource("color-accent-strong"))));

            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(Border)), "login-brand-badge"),
                new Setter(Layoutable.WidthProperty, 32d),
                new Setter(Layoutable.HeightProperty, 32d),
                new Setter(Border.BackgroundProperty, Resource("color-accent"))));

            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(PathIcon)), "login-brand-icon"),
                new Setter(Layoutable.WidthProperty, 16d),
                new Setter(Layoutable.HeightProperty, 16d),
                new Setter(TemplatedControl.ForegroundProperty, Resource("color-text-on-accent")),
                new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)));

            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(TextBlock)), "login-brand-text"),
                new Setter(TextBlock.ForegroundProperty, Resource("color-text-on-accent")),
                new Setter(TextBlock.FontSizeProperty, 15d),
                new Setter(TextBlock.FontWeightProperty, FontWeight.Bold),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)));

            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(PathIcon)), "login-hero-icon"),
                new Setter(Layoutable.WidthProperty, 44d),
                new Setter(Layoutable.HeightProperty, 44d),
                new Setter(TemplatedControl.ForegroundProperty, Resource("color-text-on-accent"))));

            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(TextBlock)), "login-hero-title"),
                new Setter(TextBlock.ForegroundProperty, Resource("color-text-on-accent")),
                new Setter(TextBlock.FontSizeProperty, 20d),
                new Setter(TextBlock.FontWeightProperty, FontWeight.Bold),
                new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap)));

            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(TextBlock)), "login-hero-subtitle"),
                new Setter(TextBlock.ForegroundProperty, Resource("brush-hero-text-soft")),
                new Setter(TextBlock.FontSizeProperty, 14d),
                new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap)));

            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(PathIcon)), "login-feature-icon"),
                new Setter(Layoutable.WidthProperty, 15d),
                new Setter(Layoutable.HeightProperty, 15d),
                new Setter(TemplatedControl.ForegroundProperty, Resource("color-text-on-accent")),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)));

            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(TextBlock)), "login-feature-text"),
                new Setter(TextBlock.ForegroundProperty, Resource("brush-hero-text-soft")),
                new Setter(TextBlock.FontSizeProperty, 13d),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)));

            // A padding of 48 left and right inside a width of 420 leaves 324 for the form fields.
            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(Border)), "login-form-panel"),
                new Setter(Layoutable.WidthProperty, 420d),
                new Setter(Border.BackgroundProperty, Resource("color-surface")),
                new Setter(Decorator.PaddingProperty, new Thickness(48d, 56d, 48d, 40d))));

            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(TextBlock)), "login-eyebrow"),
                new Setter(TextBlock.ForegroundProperty, Resource("color-accent")),
                new Setter(TextBlock.FontSizeProperty, 12d),
                new Setter(TextBlock.FontWeightProperty, FontWeight.Bold)));

            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(TextBlock)), "login-form-title"),
                new Setter(TextBlock.ForegroundProperty, Resource("color-text")),
                new Setter(TextBlock.FontSizeProperty, 24d),
                new Setter(TextBlock.FontWeightProperty, FontWeight.Bold)));

            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(TextBlock)), "login-form-subtitle"),
                new Setter(TextBlock.ForegroundProperty, Resource("color-text-secondary")),
                new Setter(TextBlock.FontSizeProperty, 14d)));

            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(StackPanel)), "login-field"),
                new Setter(StackPanel.SpacingProperty, 6d)));

            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(TextBlock)), "login-label"),
                new Setter(TextBlock.ForegroundProperty, Resource("color-text")),
                new Setter(TextBlock.FontSizeProperty, 14d),
                new Setter(TextBlock.FontWeightProperty, FontWeight.SemiBold)));

            // MinHeight 48, less 8 above and 8 below, leaves at least 32 for the text line and
            // border.
            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(TextBox)), "login-input"),
                new Setter(Layoutable.MinHeightProperty, 48d),
                new Setter(TemplatedControl.FontSizeProperty, 15d),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(0d, 8d, 10d, 8d)),
                new Setter(TextBox.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                new Setter(TemplatedControl.BorderBrushProperty, Resource("color-border-strong"))));

            // The focus border is drawn by PART_BorderElement inside the TextBox template, so this
            // rule reaches into the template. If the theme's template lacks that name, this style
            // matches nothing.
            styles.Add(CreateStyle(
                Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Class(Selectors.OfType(null, typeof(TextBox)), "login-input"), ":focus")), typeof(Border)), "PART_BorderElement"),
                new Setter(Border.BorderBrushProperty, Resource("color-accent")),
                new Setter(Border.BorderThicknessProperty, new Thickness(2d, 2d, 2d, 2d))));

            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(PathIcon)), "login-input-icon"),
                new Setter(Layoutable.WidthProperty, 18d),
                new Setter(Layoutable.HeightProperty, 18d),
                new Setter(TemplatedControl.ForegroundProperty, Resource("color-text-secondary")),
                new Setter(Layoutable.MarginProperty, new Thickness(14d, 0d, 14d, 0d)),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)));

            // Border and background use the same brush, so the 1-pixel border blends into the fill
            // but still adds 1 to each side of the layout.
            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(Border)), "login-error-box"),
                new Setter(Border.BackgroundProperty, Resource("color-danger-subtle")),
                new Setter(Border.BorderBrushProperty, Resource("color-danger-subtle")),
                new Setter(Border.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 1d)),
                new Setter(Decorator.PaddingProperty, new Thickness(10d, 8d, 10d, 8d)),
                new Setter(Layoutable.MarginProperty, new Thickness(0d, 4d, 0d, 0d))));

            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(PathIcon)), "login-error-icon"),
                new Setter(Layoutable.WidthProperty, 16d),
                new Setter(Layoutable.HeightProperty, 16d),
                new Setter(TemplatedControl.ForegroundProperty, Resource("color-danger")),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)));

            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(TextBlock)), "login-error"),
                new Setter(TextBlock.ForegroundProperty, Resource("color-danger")),
                new Setter(TextBlock.FontSizeProperty, 13d),
                new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)));

            // Stretch with a fixed Height of 46 fills the form width, and the content stays
            // centred inside it.
            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(Button)), "login-btn"),
                new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
                new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                new Setter(Layoutable.HeightProperty, 46d),
                new Setter(TemplatedControl.FontSizeProperty, 15d),
                new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand))));

            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(ProgressBar)), "login-progress"),
                new Setter(Layoutable.HeightProperty, 4d),
                new Setter(Layoutable.MarginProperty, new Thickness(0d, 10d, 0d, 0d)),
                new Setter(TemplatedControl.ForegroundProperty, Resource("color-accent"))));

            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(Border)), "login-divider-line"),
                new Setter(Layoutable.HeightProperty, 1d),
                new Setter(Border.BackgroundProperty, Resource("color-border-strong")),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)));

            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(TextBlock)), "login-divider-text"),
                new Setter(TextBlock.ForegroundProperty, Resource("color-text-secondary")),
                new Setter(TextBlock.FontSizeProperty, 12d),
                new Setter(Layoutable.MarginProperty, new Thickness(10d, 0d, 10d, 0d))));

            // The brush's alpha byte is 0, so the background is fully transparent. Unlike a null
            // background, it is still hit-testable, so the whole button takes clicks.
            styles.Add(CreateStyle(
                Selectors.Class(Selectors.OfType(null, typeof(Button)), "btn-bypass"),
                new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
                new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu)),
                new Setter(TemplatedControl.ForegroundProperty, Resource("color-text-secondary")),
                new Setter(TemplatedControl.FontSizeProperty, 13d),
                new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand))));

            // Hover is styled on the template's PART_ContentPresenter, which draws the button's
            // background. Without that name in the theme's template, the hover colour does not
            // apply.
            styles.Add(CreateStyle(
                Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Class(Selectors.OfType(null, typeof(Button)), "btn-bypass"), ":pointerover")), typeof(ContentPresenter)), "PART_ContentPresenter"),
                new Setter(ContentPresenter.BackgroundProperty, Resource("color-surface-strong")),
                new Setter(TextBlock.ForegroundProperty, Resource("color-text"))));
        }

        /// <summary>
        /// Builds one style from a selector and its setters, kept in argument order.
        /// </summary>
        private static Style CreateStyle(Selector selector, params SetterBase[] setters)
        {
            var style = new Style { Selector = selector };
            foreach (var setter in setters)
            {
                style.Setters.Add(setter);
            }
            return style;
        }

        /// <summary>
        /// A dynamic resource is looked up when the style is applied and again whenever the
        /// resource changes, so theme switches repaint these controls without rebuilding the
        /// styles.
        /// </summary>
        private static DynamicResourceExtension Resource(string key)
        {
            return new DynamicResourceExtension(key);
        }
    }
}
