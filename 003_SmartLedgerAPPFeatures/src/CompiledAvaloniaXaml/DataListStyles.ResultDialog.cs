/*
 * Builds the Avalonia styles for a result dialog and adds them, in order, to the given Styles
 * collection. Local helpers compose selectors for a Grid root with class result-dialog and for its
 * descendant parts, and build setters and styles. Adding a state class (success, error or warning)
 * to that Grid picks the badge, icon and primary-button colours. Colours are set as dynamic
 * resource references, so they are looked up from the styled control and follow later changes to
 * those resources. Sizes and spacing are fixed values.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    public partial class DataListStyles
    {
        public static void PopulateResultDialogStyles(IServiceProvider serviceProvider, Styles styles)
        {
            // Rebuilt on every call; equivalent to the selector text "Grid.result-dialog".
            Selector Dialog() => Selectors.Class(Selectors.OfType(null, typeof(Grid)), "result-dialog");

            // Chains a second class, so "Grid.result-dialog.error" matches only when the Grid
            // carries both classes.
            Selector DialogState(string state) => Selectors.Class(Dialog(), state);

            // Matches a descendant of the dialog at any depth whose type is the given type and
            // which has the class. For example, Part(Dialog(), typeof(Border),
            // "result-dialog-badge") reads "Grid.result-dialog Border.result-dialog-badge".
            Selector Part(Selector dialog, Type type, string className) =>
                Selectors.Class(Selectors.OfType(Selectors.Descendant(dialog), type), className);

            // Targets the ContentPresenter named PART_ContentPresenter inside a primary button's
            // template. The colour therefore lands on that templated part rather than on the
            // Button itself. A null pseudoClass gives the resting state. Example: ("error",
            // ":pressed") yields "Grid.result-dialog.error Button.btn-primary:pressed /template/
            // ContentPresenter#PART_ContentPresenter".
            Selector PrimaryPresenter(string state, string pseudoClass)
            {
                Selector button = Part(DialogState(state), typeof(Button), "btn-primary");
                if (pseudoClass != null)
                {
                    button = Selectors.Class(button, pseudoClass);
                }
                return Selectors.Name(Selectors.OfType(Selectors.Template(button), typeof(ContentPresenter)), "PART_ContentPresenter");
            }

            // The value is fixed when the style is built.
            static Setter Set(AvaloniaProperty property, object value) =>
                new Setter { Property = property, Value = value };

            // Wraps the key in DynamicResourceExtension, so lookup happens per styled control at
            // runtime rather than here.
            static Setter SetResource(AvaloniaProperty property, string resourceKey) =>
                new Setter { Property = property, Value = new DynamicResourceExtension(resourceKey) };

            // The setters are added in argument order; with none, the result is a style with only
            // a selector.
            static Style Create(Selector selector, params Setter[] setters)
            {
                Style style = new Style { Selector = selector };
                foreach (Setter setter in setters)
                {
                    style.Add(setter);
                }
                return style;
            }

            // Styles the hosting window, which is matched by its own class rather than by the Grid
            // selector.
            styles.Add(Create(
                Selectors.Class(Selectors.OfType(null, typeof(Window)), "result-dialog-window"),
                SetResource(TemplatedControl.BackgroundProperty, "color-surface-muted")));

            styles.Add(Create(
                Dialog(),
                SetResource(Panel.BackgroundProperty, "color-surface")));

            // Thickness order is left, top, right, bottom: 28 on both sides, 32 above and 26
            // below.
            styles.Add(Create(
                Part(Dialog(), typeof(StackPanel), "result-dialog-body"),
                Set(Layoutable.MarginProperty, new Thickness(28d, 32d, 28d, 26d)),
                Set(StackPanel.SpacingProperty, 14d)));

            // A corner radius of 29 is half the 58 width and height, so the badge draws as a
            // circle.
            styles.Add(Create(
                Part(Dialog(), typeof(Border), "result-dialog-badge"),
                Set(Layoutable.WidthProperty, 58d),
                Set(Layoutable.HeightProperty, 58d),
                Set(Border.CornerRadiusProperty, new CornerRadius(29d, 29d, 29d, 29d)),
                Set(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center)));

            // The badge gets a fill only from these three state styles; a dialog with no state
            // class keeps the base badge without a background from this collection.
            styles.Add(Create(
                Part(DialogState("success"), typeof(Border), "result-dialog-badge"),
                SetResource(Border.BackgroundProperty, "color-success-subtle")));

            styles.Add(Create(
                Part(DialogState("error"), typeof(Border), "result-dialog-badge"),
                SetResource(Border.BackgroundProperty, "color-danger-subtle")));

            styles.Add(Create(
                Part(DialogState("warning"), typeof(Border), "result-dialog-badge"),
                SetResource(Border.BackgroundProperty, "color-warning-subtle")));

            // Sizes and centres the icon; its colour comes only from the state styles that follow.
            styles.Add(Create(
                Part(Dialog(), typeof(PathIcon), "result-dialog-icon"),
                Set(Layoutable.WidthProperty, 26d),
                Set(Layoutable.HeightProperty, 26d),
                Set(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center),
                Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)));

            // Colours the icon per state, pairing the subtle badge fill with the full-strength
            // colour of the same state.
            styles.Add(Create(
                Part(DialogState("success"), typeof(PathIcon), "result-dialog-icon"),
                SetResource(TemplatedControl.ForegroundProperty, "color-success")));

            styles.Add(Create(
                Part(DialogState("error"), typeof(PathIcon), "result-dialog-icon"),
                SetResource(TemplatedControl.ForegroundProperty, "color-danger")));

            styles.Add(Create(
                Part(DialogState("warning"), typeof(PathIcon), "result-dialog-icon"),
                SetResource(TemplatedControl.ForegroundProperty, "color-warning")));

            // The title wraps and is centred both as a block and line by line, so long titles stay
            // centred.
            styles.Add(Create(
                Part(Dialog(), typeof(TextBlock), "result-dialog-title"),
                Set(TextBlock.FontSizeProperty, 17d),
                Set(TextBlock.FontWeightProperty, FontWeight.Bold),
                SetResource(TextBlock.ForegroundProperty, "color-text"),
                Set(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center),
                Set(TextBlock.TextAlignmentProperty, TextAlignment.Center),
                Set(TextBlock.TextWrappingProperty, TextWrapping.Wrap)));

            // Matches only SelectableTextBlock, so the message text can be selected. A LineHeight
            // of 21 on 13-point text adds spacing between wrapped lines.
            styles.Add(Create(
                Part(Dialog(), typeof(SelectableTextBlock), "result-dialog-message"),
                Set(TextBlock.FontSizeProperty, 13d),
                SetResource(TextBlock.ForegroundProperty, "color-text-secondary"),
                Set(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center),
                Set(TextBlock.TextAlignmentProperty, TextAlignment.Center),
                Set(TextBlock.TextWrappingProperty, TextWrapping.Wrap),
                Set(TextBlock.LineHeightProperty, 21d)));

            // A 1-unit top border with no other sides separates the footer from the body.
            styles.Add(Create(
                Part(Dialog(), typeof(Border), "result-dialog-footer"),
                Set(Decorator.PaddingProperty, new Thickness(24d, 16d, 24d, 16d)),
                SetResource(Border.BackgroundProperty, "color-surface-strong"),
                SetResource(Border.BorderBrushProperty, "color-border"),
                Set(Border.BorderThicknessProperty, new Thickness(0d, 1d, 0d, 0d))));

            styles.Add(Create(
                Part(Dialog(), typeof(StackPanel), "result-dialog-actions"),
                Set(StackPanel.OrientationProperty, Orientation.Horizontal),
                Set(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Right),
                Set(StackPanel.SpacingProperty, 8d)));

            // Or lets one style size both primary and secondary buttons; colours are applied
            // afterwards and only to primary buttons.
            styles.Add(Create(
                Selectors.Or(new List<Selector>
                {
                    Part(Dialog(), typeof(Button), "btn-primary"),
                    Part(Dialog(), typeof(Button), "btn-secondary")
                }),
                Set(Layoutable.MinWidthProperty, 110d),
                Set(Layoutable.HeightProperty, 38d),
                Set(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                Set(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center)));

            // The resting primary button takes the solid colour of its dialog's state.
            styles.Add(Create(
                PrimaryPresenter("success", null),
                SetResource(ContentPresenter.BackgroundProperty, "color-success")));

            // Hover restates the state colour and dims it to 0.88 opacity; pressed goes further to
            // 0.76, so each interaction step looks lighter.
            styles.Add(Create(
                PrimaryPresenter("success", ":pointerover"),
                SetResource(ContentPresenter.BackgroundProperty, "color-success"),
                Set(Visual.OpacityProperty, 0.88d)));

            styles.Add(Create(
                PrimaryPresenter("success", ":pressed"),
                SetResource(ContentPresenter.BackgroundProperty, "color-success"),
                Set(Visual.OpacityProperty, 0.76d)));

            // The error state repeats the success pattern with the danger colour: resting, then
            // hover at 0.88, then pressed at 0.76.
            styles.Add(Create(
                PrimaryPresenter("error", null),
                SetResource(ContentPresenter.BackgroundProperty, "color-danger")));

            styles.Add(Create(
                PrimaryPresenter("error", ":pointerover"),
                SetResource(ContentPresenter.BackgroundProperty, "color-danger"),
                Set(Visual.OpacityProperty, 0.88d)));

            styles.Add(Create(
                PrimaryPresenter("error", ":pressed"),
                SetResource(ContentPresenter.BackgroundProperty, "color-danger"),
                Set(Visual.OpacityProperty, 0.76d)));

            // The warning state uses the same three-step pattern with the warning colour.
            styles.Add(Create(
                PrimaryPresenter("warning", null),
                SetResource(ContentPresenter.BackgroundProperty, "color-warning")));

            styles.Add(Create(
                PrimaryPresenter("warning", ":pointerover"),
                SetResource(ContentPresenter.BackgroundProperty, "color-warning"),
                Set(Visual.OpacityProperty, 0.88d)));

            styles.Add(Create(
                PrimaryPresenter("warning", ":pressed"),
                SetResource(ContentPresenter.BackgroundProperty, "color-warning"),
                Set(Visual.OpacityProperty, 0.76d)));
        }
    }
}
