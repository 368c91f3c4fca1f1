/*
 * Builds a set of app-wide Avalonia styles and shared layout resources in code, filling a given
 * Styles collection. PopulateGlobalStyles first adds nine corner-radius and thickness resources to
 * the collection's resource dictionary. It then appends styles one at a time: corner radii for
 * whole control types, and class-based looks for search boxes, buttons, panels, cards, table
 * cells, tabs, tooltips and scroll bars, many with hover, pressed, focus, selected or disabled
 * variants. A StyleBuildContext keeps a stack of parent objects so that resource lookups and
 * deferred control templates see what they belong to, and local helpers keep its pushes and pops
 * balanced. Order in the collection matters, because a later matching style overrides earlier ones
 * for the same property.
 */
namespace CompiledAvaloniaXaml {
    using global::System;
    using global::Avalonia;
    using global::Avalonia.Animation;
    using global::Avalonia.Controls;
    using global::Avalonia.Controls.Presenters;
    using global::Avalonia.Controls.Primitives;
    using global::Avalonia.Controls.Shapes;
    using global::Avalonia.Input;
    using global::Avalonia.Layout;
    using global::Avalonia.Markup.Xaml.MarkupExtensions;
    using global::Avalonia.Markup.Xaml.Templates;
    using global::Avalonia.Markup.Xaml.XamlIl.Runtime;
    using global::Avalonia.Media;
    using global::Avalonia.Media.Immutable;
    using global::Avalonia.Styling;
    using global::SmartLedgerAPP.Controls;

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class DataListStyles {
        /// <summary>
        /// Appends to the given collection and its Resources; it does not replace what is already
        /// there. All the work goes through the local functions at the end of the method, which
        /// capture context and styles; C# lets them be called before they are declared. The method
        /// is marked unsafe because control templates are passed in as function pointers to static
        /// builder methods.
        /// </summary>
        public static unsafe void PopulateGlobalStyles(global::System.IServiceProvider serviceProvider, global::Avalonia.Styling.Styles styles)
        {
            // The context gets the caller's service provider, an initial parent array holding
            // StyleBuildContext.Singleton, and the resource URI of the style file, which it uses
            // as its base URI.
            var context = new StyleBuildContext.Context<Styles>(serviceProvider, new object[] { StyleBuildContext.Singleton }, @"avares://SmartLedgerAPP/Styles/GlobalStyle.axaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            // styles sits at the bottom of the parent stack for the whole build, so StaticResource
            // lookups made in the styles below can reach the nine resources added to
            // styles.Resources. The matching PopParent comes just before the name scope is
            // completed.
            context.PushParent(styles);

            // Resources is typed as an interface, and only the concrete ResourceDictionary has
            // EnsureCapacity, so any other implementation simply skips pre-sizing. The extra 9
            // matches the nine Add calls that follow.
            if (styles.Resources is ResourceDictionary resourceDictionary)
                resourceDictionary.EnsureCapacity(resourceDictionary.Count + 9);
            // These entries must be added before any SetStatic that names them, because a static
            // lookup resolves at once while the style is built. For example, the search box
            // border's "radius-pill" resolves here to 20 on every corner.
            styles.Resources.Add("GlobalCornerRadius", new CornerRadius(8, 8, 8, 8));
            styles.Resources.Add("content-inset", new Thickness(0, 0, 0, 0));
            styles.Resources.Add("content-max-width", new Thickness(16, 12, 16, 12));
            styles.Resources.Add("tab-bar-margin", new Thickness(0, 0, 0, 12));
            styles.Resources.Add("page-root-margin", new Thickness(0, 0, 0, 12));
            styles.Resources.Add("radius-pill", new CornerRadius(20, 20, 20, 20));
            styles.Resources.Add("radius-tab", new CornerRadius(14, 14, 14, 14));
            styles.Resources.Add("radius-card", new CornerRadius(18, 18, 18, 18));
            styles.Resources.Add("tooltip-radius", new CornerRadius(8, 8, 8, 8));

            // An ARGB value whose alpha byte is zero, so a brush made from it paints nothing; it
            // is used for backgrounds and borders that must stay invisible.
            var transparentWhite = 0x00FFFFFFu;
            // fast (150 ms) drives most brush transitions. quick (120 ms) is used by the
            // navigation button's brush transitions and the data-list search border's
            // RenderTransform transition.
            var fast = TimeSpan.FromMilliseconds(150);
            var quick = TimeSpan.FromMilliseconds(120);
            // A single variable is reused for every style; each block assigns a new Style to it
            // before adding setters.
            Style style;

            // Global corner radius
            style = OpenStyle(Of(typeof(TextBox)));
            // SetStatic copies the resource value once, while the style is built, so a later
            // change to "GlobalCornerRadius" in the dictionary does not reach controls that
            // already use this setter.
            SetStatic(style, TemplatedControl.CornerRadiusProperty, "GlobalCornerRadius");
            CloseStyle(style);

            style = OpenStyle(Of(typeof(Button)));
            SetStatic(style, TemplatedControl.CornerRadiusProperty, "GlobalCornerRadius");
            CloseStyle(style);

            // A bare Border type selector matches every Border, including Borders inside control
            // templates. Any Border without a more specific later style therefore gets radius 8;
            // the panel-section, card, chip and datalist-panel styles come later and replace it.
            style = OpenStyle(Of(typeof(Border)));
            SetStatic(style, Border.CornerRadiusProperty, "GlobalCornerRadius");
            CloseStyle(style);

            style = OpenStyle(Of(typeof(DataGrid)));
            SetStatic(style, TemplatedControl.CornerRadiusProperty, "GlobalCornerRadius");
            // Clips the grid's children to the grid's own bounds.
            SetValue(style, Visual.ClipToBoundsProperty, true);
            CloseStyle(style);

            // Made without OpenStyle because only SetValue is used here, and SetValue never
            // consults the context, so nothing needs to be pushed. The same pattern recurs for
            // other styles that only set constant values.
            style = new Style { Selector = Of(typeof(DataGridColumnHeader)) };
            SetValue(style, TemplatedControl.CornerRadiusProperty, new CornerRadius(4, 4, 4, 4));
            styles.Add(style);

            // Rounds the TextBox template's PART_BorderElement. The search-box, search-box--white
            // and datalist-search styles below also match this part, and because they come later
            // their radii and brushes take over.
            style = OpenStyle(InTemplate(Of(typeof(TextBox)), typeof(Border), "PART_BorderElement"));
            SetStatic(style, Border.CornerRadiusProperty, "GlobalCornerRadius");
            CloseStyle(style);

            // Search box
            // Selectors shared by several styles are made afresh for each use: Avalonia 11's Selectors.Class
            // adds the class to a type selector in place, which would change the styles already made.
            Selector searchBox() => Selectors.Class(Of(typeof(TextBox)), "search-box");
            // Colour keys such as "color-surface-strong" are not added in this method. SetDynamic
            // leaves them to be resolved at run time from the control's resource tree, and the
            // setter follows any later change to them.
            style = OpenStyle(searchBox());
            SetValue(style, Layoutable.HeightProperty, 40d);
            SetDynamic(style, TemplatedControl.BackgroundProperty, "color-surface-strong");
            SetDynamic(style, TemplatedControl.ForegroundProperty, "color-text");
            SetValue(style, TemplatedControl.BorderBrushProperty, new ImmutableSolidColorBrush(transparentWhite));
            SetValue(style, TemplatedControl.BorderThicknessProperty, new Thickness(1, 1, 1, 1));
            SetValue(style, TemplatedControl.PaddingProperty, new Thickness(16, 0, 8, 0));
            SetValue(style, TemplatedControl.FontSizeProperty, 14d);
            SetValue(style, TextBox.VerticalContentAlignmentProperty, VerticalAlignment.Center);
            CloseStyle(style);

            // InTemplate turns this into "TextBox.search-box /template/
            // Border#PART_BorderElement", so only the named Border inside a search box's own
            // template matches, not Borders placed as content.
            style = OpenStyle(InTemplate(searchBox(), typeof(Border), "PART_BorderElement"));
            SetStatic(style, Border.CornerRadiusProperty, "radius-pill");
            SetDynamic(style, Border.BackgroundProperty, "color-surface-strong");
            CloseStyle(style);

            // A class name that starts with a colon selects a pseudo-class, so this applies only
            // while the pointer is over the box. The focus style comes after it, so a focused box
            // under the pointer ends up with the accent border at 1.5 thickness.
            style = OpenStyle(InTemplate(Selectors.Class(searchBox(), ":pointerover"), typeof(Border), "PART_BorderElement"));
            SetDynamic(style, Border.BackgroundProperty, "color-surface-strong");
            SetDynamic(style, Border.BorderBrushProperty, "color-border-strong");
            CloseStyle(style);

            style = OpenStyle(InTemplate(Selectors.Class(searchBox(), ":focus"), typeof(Border), "PART_BorderElement"));
            SetDynamic(style, Border.BackgroundProperty, "color-surface-strong");
            SetDynamic(style, Border.BorderBrushProperty, "color-accent");
            SetValue(style, Border.BorderThicknessProperty, new Thickness(1.5, 1.5, 1.5, 1.5));
            CloseStyle(style);

            // White search box
            Selector whiteSearchBox() => Selectors.Class(Of(typeof(TextBox)), "search-box--white");
            // A TextBox with both search-box and search-box--white matches both styles. This one
            // comes later, so its "color-surface" background wins, while height, padding, font
            // size and alignment still come from search-box.
            style = OpenStyle(whiteSearchBox());
            SetDynamic(style, TemplatedControl.BackgroundProperty, "color-surface");
            CloseStyle(style);

            style = OpenStyle(InTemplate(whiteSearchBox(), typeof(Border), "PART_BorderElement"));
            SetDynamic(style, Border.BackgroundProperty, "color-surface");
            SetDynamic(style, Border.BorderBrushProperty, "color-border");
            SetValue(style, Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1));
            CloseStyle(style);

            style = OpenStyle(InTemplate(Selectors.Class(whiteSearchBox(), ":pointerover"), typeof(Border), "PART_BorderElement"));
            SetDynamic(style, Border.BackgroundProperty, "color-surface");
            SetDynamic(style, Border.BorderBrushProperty, "color-border-strong");
            CloseStyle(style);

            style = OpenStyle(InTemplate(Selectors.Class(whiteSearchBox(), ":focus"), typeof(Border), "PART_BorderElement"));
            SetDynamic(style, Border.BackgroundProperty, "color-surface");
            SetDynamic(style, Border.BorderBrushProperty, "color-accent");
            SetValue(style, Border.BorderThicknessProperty, new Thickness(1.5, 1.5, 1.5, 1.5));
            CloseStyle(style);

            // Data list search box
            Selector dataListSearch() => Selectors.Class(Of(typeof(TextBox)), "datalist-search");
            // A separate search look: no fixed height, padding 12 by 10, and accent caret and
            // selection brushes.
            style = OpenStyle(dataListSearch());
            SetDynamic(style, TemplatedControl.BackgroundProperty, "color-surface-strong");
            SetDynamic(style, TemplatedControl.ForegroundProperty, "color-text");
            SetDynamic(style, TemplatedControl.BorderBrushProperty, "color-border");
            SetValue(style, TemplatedControl.BorderThicknessProperty, new Thickness(1, 1, 1, 1));
            SetValue(style, TemplatedControl.PaddingProperty, new Thickness(12, 10, 12, 10));
            SetValue(style, TemplatedControl.FontSizeProperty, 14d);
            SetDynamic(style, TextBox.CaretBrushProperty, "color-accent");
            SetDynamic(style, TextBox.SelectionBrushProperty, "color-accent-subtle");
            // Transitions animate only the properties they list. Here, when a hover or focus style
            // swaps BorderBrush or Background, the change fades over 150 ms instead of jumping.
            SetValue(style, Animatable.TransitionsProperty, new Transitions
            {
                new BrushTransition { Property = TemplatedControl.BorderBrushProperty, Duration = fast },
                new BrushTransition { Property = TemplatedControl.BackgroundProperty, Duration = fast },
            });
            CloseStyle(style);

            style = OpenStyle(InTemplate(dataListSearch(), typeof(Border), "PART_BorderElement"));
            SetDynamic(style, Border.BackgroundProperty, "color-surface-strong");
            SetDynamic(style, Border.BorderBrushProperty, "color-border");
            SetValue(style, Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1));
            SetValue(style, Border.CornerRadiusProperty, new CornerRadius(8, 8, 8, 8));
            // The template's border has its own transition list, because transitions set on the
            // TextBox do not apply to the separate Border part.
            SetValue(style, Animatable.TransitionsProperty, new Transitions
            {
                new BrushTransition { Property = Border.BorderBrushProperty, Duration = fast },
                new BrushTransition { Property = Border.BackgroundProperty, Duration = fast },
                new TransformOperationsTransition { Property = Visual.RenderTransformProperty, Duration = quick },
            });
            CloseStyle(style);

            // The watermark text block is reached through the template as well; its muted colour
            // changes fade over 150 ms.
            style = OpenStyle(InTemplate(dataListSearch(), typeof(TextBlock), "PART_Watermark"));
            SetDynamic(style, TextBlock.ForegroundProperty, "color-text-muted");
            SetValue(style, Animatable.TransitionsProperty, new Transitions
            {
                new BrushTransition { Property = TextBlock.ForegroundProperty, Duration = fast },
            });
            CloseStyle(style);

            // Inline search button
            Selector searchInlineButton() => Selectors.Class(Of(typeof(Button)), "search-inline-btn");
            // The inline button is a fixed 30 by 30 with no padding, a 4-unit right margin and a
            // hand cursor; its background is the zero-alpha brush, so only the presenter styles
            // below paint on hover.
            style = OpenStyle(searchInlineButton());
            SetValue(style, TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(transparentWhite));
            SetDynamic(style, TemplatedControl.ForegroundProperty, "color-text-secondary");
            SetValue(style, TemplatedControl.BorderThicknessProperty, new Thickness(0, 0, 0, 0));
            SetValue(style, Layoutable.WidthProperty, 30d);
            SetValue(style, Layoutable.HeightProperty, 30d);
            SetValue(style, TemplatedControl.PaddingProperty, new Thickness(0, 0, 0, 0));
            SetValue(style, Layoutable.MarginProperty, new Thickness(0, 0, 4, 0));
            SetValue(style, InputElement.CursorProperty, new Cursor(StandardCursorType.Hand));
            SetValue(style, ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
            SetValue(style, ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center);
            SetValue(style, Animatable.TransitionsProperty, new Transitions
            {
                new BrushTransition { Property = TemplatedControl.ForegroundProperty, Duration = fast },
                new BrushTransition { Property = TemplatedControl.BackgroundProperty, Duration = fast },
            });
            CloseStyle(style);

            // Gives the content presenter a radius of 6 so that the hover and pressed backgrounds
            // below are drawn with rounded corners.
            style = new Style { Selector = InTemplate(searchInlineButton(), typeof(ContentPresenter), "PART_ContentPresenter") };
            SetValue(style, ContentPresenter.CornerRadiusProperty, new CornerRadius(6, 6, 6, 6));
            styles.Add(style);

            style = OpenStyle(InTemplate(Selectors.Class(searchInlineButton(), ":pointerover"), typeof(ContentPresenter), "PART_ContentPresenter"));
            SetDynamic(style, ContentPresenter.BackgroundProperty, "color-accent-subtle");
            SetDynamic(style, ContentPresenter.ForegroundProperty, "color-accent");
            CloseStyle(style);

            // Added after the pointer-over style, so a button that is both hovered and pressed
            // gets the "color-accent-strong" foreground.
            style = OpenStyle(InTemplate(Selectors.Class(searchInlineButton(), ":pressed"), typeof(ContentPresenter), "PART_ContentPresenter"));
            SetDynamic(style, ContentPresenter.BackgroundProperty, "color-accent-subtle");
            SetDynamic(style, ContentPresenter.ForegroundProperty, "color-accent-strong");
            CloseStyle(style);

            // Primary button
            Selector primaryButton() => Selectors.Class(Of(typeof(Button)), "btn-primary");
            // Styles the presenter inside the button's template, not the Button itself, so the
            // pill shape, padding, shadow and brushes all sit on PART_ContentPresenter.
            style = OpenStyle(InTemplate(primaryButton(), typeof(ContentPresenter), "PART_ContentPresenter"));
            SetDynamic(style, ContentPresenter.BackgroundProperty, "color-accent");
            SetDynamic(style, ContentPresenter.ForegroundProperty, "color-text-on-accent");
            SetDynamic(style, ContentPresenter.BorderBrushProperty, "color-accent");
            SetValue(style, ContentPresenter.BorderThicknessProperty, new Thickness(1, 1, 1, 1));
            SetStatic(style, ContentPresenter.CornerRadiusProperty, "radius-pill");
            SetValue(style, ContentPresenter.PaddingProperty, new Thickness(18, 9, 18, 9));
            SetDynamic(style, ContentPresenter.BoxShadowProperty, "shadow-primary-button");
            SetValue(style, Animatable.TransitionsProperty, new Transitions
            {
                new BrushTransition { Property = ContentPresenter.BackgroundProperty, Duration = fast },
                new BrushTransition { Property = ContentPresenter.BorderBrushProperty, Duration = fast },
            });
            CloseStyle(style);

            style = OpenStyle(InTemplate(Selectors.Class(primaryButton(), ":pointerover"), typeof(ContentPresenter), "PART_ContentPresenter"));
            SetDynamic(style, ContentPresenter.BackgroundProperty, "color-accent-strong");
            SetDynamic(style, ContentPresenter.ForegroundProperty, "color-text-on-accent");
            SetDynamic(style, ContentPresenter.BorderBrushProperty, "color-accent-strong");
            SetDynamic(style, ContentPresenter.BoxShadowProperty, "shadow-primary-button-hover");
            CloseStyle(style);

            style = OpenStyle(InTemplate(Selectors.Class(primaryButton(), ":pressed"), typeof(ContentPresenter), "PART_ContentPresenter"));
            SetDynamic(style, ContentPresenter.BackgroundProperty, "color-accent-strong");
            SetDynamic(style, ContentPresenter.ForegroundProperty, "color-text-on-accent");
            SetDynamic(style, ContentPresenter.BorderBrushProperty, "color-accent-strong");
            // Zero offsets, blur and spread with a Transparent colour give a shadow that draws
            // nothing, so pressing the button removes the hover shadow.
            SetValue(style, ContentPresenter.BoxShadowProperty, BoxShadows.Parse("0 0 0 0 Transparent"));
            CloseStyle(style);

            // Keeps a disabled primary button at full opacity; its disabled look comes from the
            // border and muted colours set on the presenter by the next style.
            style = new Style { Selector = Selectors.Class(primaryButton(), ":disabled") };
            SetValue(style, Visual.OpacityProperty, 1d);
            styles.Add(style);

            style = OpenStyle(InTemplate(Selectors.Class(primaryButton(), ":disabled"), typeof(ContentPresenter), "PART_ContentPresenter"));
            SetDynamic(style, ContentPresenter.BackgroundProperty, "color-border");
            SetDynamic(style, ContentPresenter.ForegroundProperty, "color-text-muted");
            SetDynamic(style, ContentPresenter.BorderBrushProperty, "color-border");
            SetValue(style, ContentPresenter.BoxShadowProperty, BoxShadows.Parse("0 0 0 0 Transparent"));
            CloseStyle(style);

            // Navigation button
            Selector navButton() => Selectors.Class(Of(typeof(Button)), "btn-nav");
            style = OpenStyle(InTemplate(navButton(), typeof(ContentPresenter), "PART_ContentPresenter"));
            SetDynamic(style, ContentPresenter.BackgroundProperty, "color-surface");
            SetDynamic(style, ContentPresenter.ForegroundProperty, "color-text-secondary");
            SetDynamic(style, ContentPresenter.BorderBrushProperty, "color-border");
            SetValue(style, ContentPresenter.BorderThicknessProperty, new Thickness(1, 1, 1, 1));
            SetValue(style, ContentPresenter.CornerRadiusProperty, new CornerRadius(8, 8, 8, 8));
            SetValue(style, ContentPresenter.PaddingProperty, new Thickness(14, 10, 14, 10));
            SetValue(style, Animatable.TransitionsProperty, new Transitions
            {
                new BrushTransition { Property = ContentPresenter.BackgroundProperty, Duration = quick },
                new BrushTransition { Property = ContentPresenter.BorderBrushProperty, Duration = quick },
                new BrushTransition { Property = ContentPresenter.ForegroundProperty, Duration = quick },
            });
            CloseStyle(style);

            // Descendant means any PathIcon anywhere inside a btn-nav button, not only inside its
            // template. The disabled rule comes after this one, so a disabled button's icons use
            // "color-text-muted".
            style = OpenStyle(Selectors.OfType(Selectors.Descendant(navButton()), typeof(PathIcon)));
            SetDynamic(style, TemplatedControl.ForegroundProperty, "color-text-secondary");
            CloseStyle(style);

            style = OpenStyle(Selectors.OfType(Selectors.Descendant(Selectors.Class(navButton(), ":disabled")), typeof(PathIcon)));
            SetDynamic(style, TemplatedControl.ForegroundProperty, "color-text-muted");
            CloseStyle(style);

            // Hover and pressed change only the presenter's brushes; the pressed style comes
            // later, so it wins for Background and BorderBrush when both states are active.
            style = OpenStyle(InTemplate(Selectors.Class(navButton(), ":pointerover"), typeof(ContentPresenter), "PART_ContentPresenter"));
            SetDynamic(style, ContentPresenter.BackgroundProperty, "color-surface-muted");
            SetDynamic(style, ContentPresenter.ForegroundProperty, "color-text");
            SetDynamic(style, ContentPresenter.BorderBrushProperty, "color-border-strong");
            CloseStyle(style);

            style = OpenStyle(InTemplate(Selectors.Class(navButton(), ":pressed"), typeof(ContentPresenter), "PART_ContentPresenter"));
            SetDynamic(style, ContentPresenter.BackgroundProperty, "color-surface-strong");
            SetDynamic(style, ContentPresenter.BorderBrushProperty, "color-text-muted");
            CloseStyle(style);

            // Table cells
            style = new Style { Selector = Selectors.Class(Of(typeof(TextBlock)), "table-cell--left") };
            SetValue(style, Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            SetValue(style, TextBlock.TextAlignmentProperty, TextAlignment.Left);
            SetValue(style, Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center);
            styles.Add(style);

            style = new Style { Selector = Selectors.Class(Of(typeof(TextBlock)), "table-cell--right") };
            SetValue(style, Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Right);
            SetValue(style, TextBlock.TextAlignmentProperty, TextAlignment.Right);
            SetValue(style, Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center);
            styles.Add(style);

            style = new Style { Selector = Selectors.Class(Of(typeof(TextBlock)), "table-cell--center") };
            SetValue(style, Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            SetValue(style, TextBlock.TextAlignmentProperty, TextAlignment.Center);
            SetValue(style, Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center);
            styles.Add(style);

            // Panels, cards and chips
            style = OpenStyle(Selectors.Class(Of(typeof(Border)), "panel-section"));
            SetDynamic(style, Border.BackgroundProperty, "color-surface-strong");
            SetStatic(style, Border.CornerRadiusProperty, "radius-card");
            SetValue(style, Visual.ClipToBoundsProperty, true);
            CloseStyle(style);

            style = OpenStyle(Selectors.Class(Of(typeof(Border)), "panel-section--white"));
            SetDynamic(style, Border.BackgroundProperty, "color-surface");
            SetDynamic(style, Border.BorderBrushProperty, "color-border-strong");
            SetValue(style, Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1));
            SetStatic(style, Border.CornerRadiusProperty, "radius-card");
            CloseStyle(style);

            // card replaces the global radius with a fixed 12 and adds a one-unit border.
            style = OpenStyle(Selectors.Class(Of(typeof(Border)), "card"));
            SetDynamic(style, Border.BackgroundProperty, "color-surface");
            SetDynamic(style, Border.BorderBrushProperty, "color-border");
            SetValue(style, Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1));
            SetValue(style, Border.CornerRadiusProperty, new CornerRadius(12, 12, 12, 12));
            CloseStyle(style);

            // Any TextBlock inside a Border with this class gets 12-point semi-bold text through
            // the Descendant style below it.
            Selector chip() => Selectors.Class(Of(typeof(Border)), "chip()");
            style = new Style { Selector = chip() };
            SetValue(style, Border.CornerRadiusProperty, new CornerRadius(12, 12, 12, 12));
            SetValue(style, Decorator.PaddingProperty, new Thickness(12, 4, 12, 4));
            SetValue(style, Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center);
            styles.Add(style);

            style = new Style { Selector = Selectors.OfType(Selectors.Descendant(chip()), typeof(TextBlock)) };
            SetValue(style, TextBlock.FontSizeProperty, 12d);
            SetValue(style, TextBlock.FontWeightProperty, FontWeight.SemiBold);
            styles.Add(style);

            // multiline gives text boxes a minimum height of 72 and puts the content at the top
            // instead of centring it.
            style = new Style { Selector = Selectors.Class(Of(typeof(TextBox)), "multiline") };
            SetValue(style, Layoutable.MinHeightProperty, 72d);
            SetValue(style, TextBox.VerticalContentAlignmentProperty, VerticalAlignment.Top);
            styles.Add(style);

            // Secondary button
            Selector secondaryButton() => Selectors.Class(Of(typeof(Button)), "btn-secondary");
            style = OpenStyle(InTemplate(secondaryButton(), typeof(ContentPresenter), "PART_ContentPresenter"));
            SetDynamic(style, ContentPresenter.BackgroundProperty, "color-accent-subtle");
            SetDynamic(style, ContentPresenter.ForegroundProperty, "color-accent");
            SetDynamic(style, ContentPresenter.BorderBrushProperty, "color-accent-subtle");
            SetValue(style, ContentPresenter.BorderThicknessProperty, new Thickness(1, 1, 1, 1));
            SetStatic(style, ContentPresenter.CornerRadiusProperty, "radius-pill");
            SetValue(style, ContentPresenter.PaddingProperty, new Thickness(16, 9, 16, 9));
            SetValue(style, Animatable.TransitionsProperty, new Transitions
            {
                new BrushTransition { Property = ContentPresenter.BackgroundProperty, Duration = fast },
                new BrushTransition { Property = ContentPresenter.BorderBrushProperty, Duration = fast },
            });
            CloseStyle(style);

            style = OpenStyle(InTemplate(Selectors.Class(secondaryButton(), ":pointerover"), typeof(ContentPresenter), "PART_ContentPresenter"));
            SetDynamic(style, ContentPresenter.BackgroundProperty, "color-accent-subtle");
            SetDynamic(style, ContentPresenter.BorderBrushProperty, "color-accent");
            SetDynamic(style, ContentPresenter.ForegroundProperty, "color-accent-strong");
            CloseStyle(style);

            style = OpenStyle(InTemplate(Selectors.Class(secondaryButton(), ":pressed"), typeof(ContentPresenter), "PART_ContentPresenter"));
            SetDynamic(style, ContentPresenter.BackgroundProperty, "color-accent-subtle");
            SetDynamic(style, ContentPresenter.ForegroundProperty, "color-accent-strong");
            CloseStyle(style);

            style = OpenStyle(InTemplate(Selectors.Class(secondaryButton(), ":disabled"), typeof(ContentPresenter), "PART_ContentPresenter"));
            SetDynamic(style, ContentPresenter.BackgroundProperty, "color-surface-strong");
            SetDynamic(style, ContentPresenter.BorderBrushProperty, "color-border");
            SetDynamic(style, ContentPresenter.ForegroundProperty, "color-text-muted");
            CloseStyle(style);

            // Tab controls
            style = new Style { Selector = Of(typeof(TabControl)) };
            SetValue(style, TemplatedControl.PaddingProperty, new Thickness(0, 0, 0, 0));
            styles.Add(style);

            // Opened with OpenStyle so the style is on the parent stack while SetTemplate pushes
            // its setter and template; the control's visual tree comes from
            // ControlTemplates.Build_1.
            style = OpenStyle(Of(typeof(ScrollableTabControl)));
            SetValue(style, TemplatedControl.PaddingProperty, new Thickness(0, 0, 0, 0));
            // Taking the address of a static method gives a function pointer, which is cast to
            // nint because that is what the deferred template factory takes.
            SetTemplate(style, (nint)(delegate*<IServiceProvider, object>)&ControlTemplates.Build_1);
            CloseStyle(style);

            // Tab bar scroll arrows
            Selector scrollArrow() => Selectors.Class(Of(typeof(Button)), "tabbar-scroll-arrow");
            // The scroll arrows are 24 by 24 with a radius of 12, a zero-alpha background and a
            // hand cursor; hover paints only the presenter, using "brush-tabstrip-hover".
            style = new Style { Selector = scrollArrow() };
            SetValue(style, Layoutable.WidthProperty, 24d);
            SetValue(style, Layoutable.HeightProperty, 24d);
            SetValue(style, TemplatedControl.PaddingProperty, new Thickness(0, 0, 0, 0));
            SetValue(style, Layoutable.MarginProperty, new Thickness(0, 0, 4, 0));
            SetValue(style, TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(transparentWhite));
            SetValue(style, TemplatedControl.BorderThicknessProperty, new Thickness(0, 0, 0, 0));
            SetValue(style, TemplatedControl.CornerRadiusProperty, new CornerRadius(12, 12, 12, 12));
            SetValue(style, ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
            SetValue(style, ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center);
            SetValue(style, Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center);
            SetValue(style, InputElement.CursorProperty, new Cursor(StandardCursorType.Hand));
            styles.Add(style);

            style = OpenStyle(InTemplate(Selectors.Class(scrollArrow(), ":pointerover"), typeof(ContentPresenter), "PART_ContentPresenter"));
            SetDynamic(style, ContentPresenter.BackgroundProperty, "brush-tabstrip-hover");
            CloseStyle(style);

            // Disabled arrows drop to 35% opacity; this style sets no brushes.
            style = new Style { Selector = Selectors.Class(scrollArrow(), ":disabled") };
            SetValue(style, Visual.OpacityProperty, 0.35);
            styles.Add(style);

            // Tooltips
            style = OpenStyle(Of(typeof(ToolTip)));
            // The tooltip swaps the usual pairing: the text colour becomes the background and the
            // surface colour becomes the text.
            SetDynamic(style, TemplatedControl.BackgroundProperty, "color-text");
            SetDynamic(style, TemplatedControl.ForegroundProperty, "color-surface");
            SetStatic(style, TemplatedControl.CornerRadiusProperty, "tooltip-radius");
            SetValue(style, TemplatedControl.PaddingProperty, new Thickness(10, 6, 10, 6));
            SetValue(style, TemplatedControl.FontSizeProperty, 12d);
            CloseStyle(style);

            // Tab items
            Selector tabItem() => Of(typeof(TabItem));
            // The later selectors reach TabPill, TabFlareLeft and TabFlareRight only if the
            // template from ControlTemplates.Build_2 contains elements with those names and types.
            style = OpenStyle(tabItem());
            SetValue(style, TemplatedControl.FontSizeProperty, 14d);
            SetValue(style, TemplatedControl.FontWeightProperty, FontWeight.Medium);
            SetDynamic(style, TemplatedControl.ForegroundProperty, "color-text-secondary");
            SetValue(style, Layoutable.MarginProperty, new Thickness(0, 0, 0, 0));
            SetValue(style, InputElement.CursorProperty, new Cursor(StandardCursorType.Hand));
            SetTemplate(style, (nint)(delegate*<IServiceProvider, object>)&ControlTemplates.Build_2);
            CloseStyle(style);

            style = OpenStyle(InTemplate(Selectors.Class(tabItem(), ":pointerover"), typeof(Border), "TabPill"));
            SetDynamic(style, Border.BackgroundProperty, "brush-tabstrip-hover");
            CloseStyle(style);

            style = OpenStyle(Selectors.Class(tabItem(), ":pointerover"));
            SetDynamic(style, TemplatedControl.ForegroundProperty, "color-text");
            CloseStyle(style);

            // Comes after the pointer-over styles, so a selected tab under the pointer keeps the
            // accent foreground and semi-bold weight.
            style = OpenStyle(Selectors.Class(tabItem(), ":selected"));
            SetDynamic(style, TemplatedControl.ForegroundProperty, "color-accent");
            SetValue(style, TemplatedControl.FontWeightProperty, FontWeight.SemiBold);
            CloseStyle(style);

            style = OpenStyle(InTemplate(Selectors.Class(tabItem(), ":selected"), typeof(Border), "TabPill"));
            SetDynamic(style, Border.BackgroundProperty, "color-surface");
            // The order is top-left, top-right, bottom-right, bottom-left, so the selected pill is
            // rounded 18 on top and square at the bottom.
            SetValue(style, Border.CornerRadiusProperty, new CornerRadius(18, 18, 0, 0));
            CloseStyle(style);

            // Sets the flare paths visible for the selected tab only; the selector names each Path
            // in the tab's template.
            style = new Style { Selector = InTemplate(Selectors.Class(tabItem(), ":selected"), typeof(Path), "TabFlareLeft") };
            SetValue(style, Visual.IsVisibleProperty, true);
            styles.Add(style);

            style = new Style { Selector = InTemplate(Selectors.Class(tabItem(), ":selected"), typeof(Path), "TabFlareRight") };
            SetValue(style, Visual.IsVisibleProperty, true);
            styles.Add(style);

            // Matches "ScrollableTabControl Border.datalist-panel": such Borders at any depth
            // inside the tab control lose their background and the global radius of 8.
            style = new Style { Selector = Selectors.Class(Selectors.OfType(Selectors.Descendant(Of(typeof(ScrollableTabControl))), typeof(Border)), "datalist-panel") };
            SetValue(style, Border.BackgroundProperty, new ImmutableSolidColorBrush(transparentWhite));
            SetValue(style, Border.CornerRadiusProperty, new CornerRadius(0, 0, 0, 0));
            styles.Add(style);

            style = new Style { Selector = Selectors.Class(Of(typeof(Border)), "tab-toolbar") };
            SetValue(style, Border.BackgroundProperty, new ImmutableSolidColorBrush(transparentWhite));
            SetValue(style, Decorator.PaddingProperty, new Thickness(20, 16, 20, 0));
            styles.Add(style);

            // Compact scroll bars
            Selector compactScrollBar() => Selectors.OfType(Selectors.Template(Selectors.Class(Of(typeof(ScrollViewer)), "compact-scroll")), typeof(ScrollBar));
            // Matches every ScrollBar in the template of a ScrollViewer with the compact-scroll
            // class, sets it to 10 wide and 10 tall, and gives it the template from
            // ControlTemplates.Build_3.
            style = new Style { Selector = compactScrollBar() };
            SetValue(style, TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(transparentWhite));
            SetValue(style, Layoutable.WidthProperty, 10d);
            SetValue(style, Layoutable.HeightProperty, 10d);
            // SetTemplateDirect pushes nothing, so when the deferred template is made, the
            // context's parent stack holds only the root styles.
            SetTemplateDirect(style, (nint)(delegate*<IServiceProvider, object>)&ControlTemplates.Build_3);
            styles.Add(style);

            // The orientation rules restate the 10-unit size for the matching axis; being later,
            // they win over any earlier style that sets Width or Height on the same ScrollBar.
            style = new Style { Selector = Selectors.Class(compactScrollBar(), ":vertical") };
            SetValue(style, Layoutable.WidthProperty, 10d);
            styles.Add(style);

            style = new Style { Selector = Selectors.Class(compactScrollBar(), ":horizontal") };
            SetValue(style, Layoutable.HeightProperty, 10d);
            styles.Add(style);

            Selector compactThumb() => Selectors.Class(Of(typeof(Thumb)), "compact-scroll-thumb");
            // The thumb darkens on hover and darker again when pressed, and each brush change
            // fades over 150 ms; the pressed style is later, so it wins while both states apply.
            style = OpenStyle(compactThumb());
            SetDynamic(style, TemplatedControl.BackgroundProperty, "color-border-strong");
            SetValue(style, TemplatedControl.CornerRadiusProperty, new CornerRadius(4, 4, 4, 4));
            SetValue(style, Layoutable.MarginProperty, new Thickness(2, 2, 2, 2));
            SetValue(style, Animatable.TransitionsProperty, new Transitions
            {
                new BrushTransition { Property = TemplatedControl.BackgroundProperty, Duration = fast },
            });
            CloseStyle(style);

            style = OpenStyle(Selectors.Class(compactThumb(), ":pointerover"));
            SetDynamic(style, TemplatedControl.BackgroundProperty, "color-text-muted");
            CloseStyle(style);

            style = OpenStyle(Selectors.Class(compactThumb(), ":pressed"));
            SetDynamic(style, TemplatedControl.BackgroundProperty, "color-text-secondary");
            CloseStyle(style);

            // Tab bar scroll bars
            Selector tabBarScrollBar() => Selectors.OfType(Selectors.Template(Selectors.Class(Of(typeof(ScrollViewer)), "tabbar-scroll")), typeof(ScrollBar));
            // Same structure as the compact bars but thinner: 4 units on whichever axis matches
            // the bar's orientation, with a template from ControlTemplates.Build_4.
            style = new Style { Selector = tabBarScrollBar() };
            SetValue(style, TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(transparentWhite));
            SetTemplateDirect(style, (nint)(delegate*<IServiceProvider, object>)&ControlTemplates.Build_4);
            styles.Add(style);

            style = new Style { Selector = Selectors.Class(tabBarScrollBar(), ":horizontal") };
            SetValue(style, Layoutable.HeightProperty, 4d);
            styles.Add(style);

            style = new Style { Selector = Selectors.Class(tabBarScrollBar(), ":vertical") };
            SetValue(style, Layoutable.WidthProperty, 4d);
            styles.Add(style);

            Selector tabBarThumb() => Selectors.Class(Of(typeof(Thumb)), "tabbar-scroll-thumb");
            style = OpenStyle(tabBarThumb());
            SetDynamic(style, TemplatedControl.BackgroundProperty, "color-border-strong");
            SetValue(style, TemplatedControl.CornerRadiusProperty, new CornerRadius(2, 2, 2, 2));
            SetValue(style, Layoutable.MarginProperty, new Thickness(1, 1, 1, 1));
            // Keeps the thumb at least 24 wide, whatever width the track would give it.
            SetValue(style, Layoutable.MinWidthProperty, 24d);
            // Opacity steps from 0.9 at rest to 0.7 while the pointer is over the scroll bar and
            // to 1 while the thumb is pressed, and each step fades over 150 ms through the
            // DoubleTransition.
            SetValue(style, Visual.OpacityProperty, 0.9);
            SetValue(style, Animatable.TransitionsProperty, new Transitions
            {
                new DoubleTransition { Property = Visual.OpacityProperty, Duration = fast },
            });
            CloseStyle(style);

            // Selector: "ScrollViewer.tabbar-scroll /template/ ScrollBar:pointerover /template/
            // Thumb.tabbar-scroll-thumb". Pointer-over is tested on the bar, so hovering anywhere
            // on the track dims the thumb.
            style = new Style { Selector = Selectors.Class(Selectors.OfType(Selectors.Template(Selectors.Class(tabBarScrollBar(), ":pointerover")), typeof(Thumb)), "tabbar-scroll-thumb") };
            SetValue(style, Visual.OpacityProperty, 0.7);
            styles.Add(style);

            // Comes after the hover-dimming style, so pressing the thumb while the bar is hovered
            // gives opacity 1, not 0.7.
            style = OpenStyle(Selectors.Class(tabBarThumb(), ":pressed"));
            SetValue(style, Visual.OpacityProperty, 1d);
            SetDynamic(style, TemplatedControl.BackgroundProperty, "color-text-secondary");
            CloseStyle(style);

            // Balances the PushParent of styles made at the start, returning the parent stack to
            // its initial state.
            context.PopParent();
            context.AvaloniaNameScope.Complete();

            // Builds a type selector with nothing before it; Avalonia's OfType matches the exact
            // type only, so subclasses of that control are not matched.
            Selector Of(Type type) => Selectors.OfType(null, type);

            // Chains owner, then "/template/", then the part type, then "#name"; for example,
            // InTemplate(button, typeof(ContentPresenter), "PART_ContentPresenter") matches the
            // presenter named in that button's template.
            Selector InTemplate(Selector owner, Type partType, string partName) =>
                Selectors.Name(Selectors.OfType(Selectors.Template(owner), partType), partName);

            // Pushes the style as a parent, so every SetStatic, SetDynamic and SetTemplate until
            // the matching CloseStyle sees it just under its own setter. Each call must be paired
            // with CloseStyle, or the parent stack is left unbalanced.
            Style OpenStyle(Selector selector)
            {
                var opened = new Style();
                context.PushParent(opened);
                opened.Selector = selector;
                return opened;
            }

            // Pops before adding, and the style joins the collection only here, so a style that is
            // opened but never closed is not added.
            void CloseStyle(Style closed)
            {
                context.PopParent();
                styles.Add(closed);
            }

            // Stores a constant value in a new setter without touching the context, so it can be
            // used on styles that were never pushed.
            void SetValue(Style target, AvaloniaProperty property, object value) =>
                target.Add(new Setter { Property = property, Value = value });

            // Pushes the setter and names Setter.Value as the target property, so the markup
            // extension knows where its value will go. The target is cleared right after the call
            // so the next lookup does not see a stale target. The value is stored before the pop,
            // and the setter is added only after it.
            void SetResource(Style target, AvaloniaProperty property, Func<IServiceProvider, object> provideValue)
            {
                var setter = new Setter();
                context.PushParent(setter);
                setter.Property = property;
                context.ProvideTargetProperty = StyleBuildContext.SetterValueProperty();
                var value = provideValue(context);
                context.ProvideTargetProperty = null;
                setter.Value = value;
                context.PopParent();
                target.Add(setter);
            }

            // The resource is looked up once through the parent stack; a key missing from every
            // parent makes this lookup fail while the styles are being built.
            void SetStatic(Style target, AvaloniaProperty property, string key) =>
                SetResource(target, property, provider => new StaticResourceExtension(key).ProvideValue(provider));

            // Returns a value that the setter resolves later from the styled control's resources
            // and that tracks changes, so the keys need not exist while building.
            void SetDynamic(Style target, AvaloniaProperty property, string key) =>
                SetResource(target, property, provider => new DynamicResourceExtension(key).ProvideValue(provider));

            // Pushes the setter and the new ControlTemplate in turn, so the deferred builder is
            // created with the style, setter and template on the parent stack. It then pops both
            // in reverse order before adding the setter to the style.
            void SetTemplate(Style target, nint builder)
            {
                var setter = new Setter();
                context.PushParent(setter);
                setter.Property = TemplatedControl.TemplateProperty;
                var template = new ControlTemplate();
                context.PushParent(template);
                // The template content is not built here; the factory wraps the function pointer
                // and the context so the builder runs later, when the template is applied.
                template.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>(builder, context);
                context.PopParent();
                setter.Value = template;
                context.PopParent();
                target.Add(setter);
            }

            // The same template setter as SetTemplate, but nothing is pushed, so it is used with
            // styles built without OpenStyle.
            void SetTemplateDirect(Style target, nint builder)
            {
                var template = new ControlTemplate();
                template.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>(builder, context);
                target.Add(new Setter { Property = TemplatedControl.TemplateProperty, Value = template });
            }
        }
    }
}
