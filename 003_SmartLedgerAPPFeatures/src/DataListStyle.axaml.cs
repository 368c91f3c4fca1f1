/*
 * Builds the data-list look in code and adds it to a given style set. Populate first stores four
 * shared values (row padding, column-line inset, cell gap, line limit) in the style set's
 * resources. It then adds styles for the list header, body, rows, row text, tooltip text, the
 * page-size combo box and its template parts, attendance cells and action buttons. Static copies
 * those stored values into setters when they are built, so the resource entries must exist before
 * any style that reads them. Dynamic instead creates lookups that are resolved against the app's
 * resources when the style applies, so those colours follow theme changes.
 */
using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using SmartLedgerAPP.Features.Reusable.DataList;

public partial class DataListStyles
{
    /// <summary>
    /// Adds four resource keys with Add, which rejects keys that are already present, so Populate
    /// is meant to run once per Styles instance. Styles added later override earlier ones where
    /// both match at the same specificity, so the order of the styles below matters.
    /// </summary>
    public static void Populate(IServiceProvider serviceProvider, Styles styles)
    {
        // Left and right padding is 16 and top and bottom is 10. The header and the rows both use
        // this value, so header cells and body cells start at the same horizontal offset.
        styles.Resources.Add("spacing-row-y", new Thickness(16, 10, 16, 10));
        // The d suffix stores a double, as the inset and gap setters expect. The line limit below
        // is stored as an int for TextBlock.MaxLines.
        styles.Resources.Add("table-line-inset", 3d);
        styles.Resources.Add("table-cell-gap", 14d);
        styles.Resources.Add("table-cell-max-lines", 2);

        // The header is transparent with only a bottom divider. Its column lines come from the
        // TableSeparators attached properties, using the shared inset and gap.
        var header = new Style(x => x.OfType<Border>().Class("datalist-header"));
        header.Setters.Add(new Setter(Border.BackgroundProperty, TransparentBrush()));
        header.Setters.Add(new Setter(Border.CornerRadiusProperty, new CornerRadius(0)));
        header.Setters.Add(new Setter(Border.BorderBrushProperty, Dynamic("brush-row-divider")));
        header.Setters.Add(new Setter(Border.BorderThicknessProperty, new Thickness(0, 0, 0, 1)));
        // Static reads the resource now, so the setter keeps this Thickness value. Replacing the
        // resource entry later would not change the header padding.
        header.Setters.Add(new Setter(Decorator.PaddingProperty, Static(styles, "spacing-row-y")));
        header.Setters.Add(new Setter(TableSeparators.ShowColumnLinesProperty, true));
        header.Setters.Add(new Setter(TableSeparators.ColumnLineBrushProperty, Dynamic("brush-table-header-line")));
        header.Setters.Add(new Setter(TableSeparators.ColumnLineInsetProperty, Static(styles, "table-line-inset")));
        header.Setters.Add(new Setter(TableSeparators.CellGapProperty, Static(styles, "table-cell-gap")));
        styles.Add(header);

        // Descendant matches every TextBlock anywhere inside the header, not only direct children.
        // All header text is bold, 15 px, centred and wrapping by default.
        var headerText = new Style(x => x.OfType<Border>().Class("datalist-header").Descendant().OfType<TextBlock>());
        headerText.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeight.Bold));
        headerText.Setters.Add(new Setter(TextBlock.ForegroundProperty, Dynamic("color-text-secondary")));
        headerText.Setters.Add(new Setter(TextBlock.FontSizeProperty, 15d));
        headerText.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center));
        headerText.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
        headerText.Setters.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
        headerText.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
        styles.Add(headerText);

        // This selector has an extra class, so it outranks the general header-text style. For
        // example, a header TextBlock with class table-head--left is left-aligned but stays bold,
        // 15 px and wrapping.
        var headLeft = new Style(x => x.OfType<Border>().Class("datalist-header").Descendant().OfType<TextBlock>().Class("table-head--left"));
        headLeft.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left));
        headLeft.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
        styles.Add(headLeft);

        var headRight = new Style(x => x.OfType<Border>().Class("datalist-header").Descendant().OfType<TextBlock>().Class("table-head--right"));
        headRight.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Right));
        headRight.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
        styles.Add(headRight);

        // These values equal the header-text defaults. The explicit class still forces centring
        // when applied.
        var headCenter = new Style(x => x.OfType<Border>().Class("datalist-header").Descendant().OfType<TextBlock>().Class("table-head--center"));
        headCenter.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center));
        headCenter.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
        styles.Add(headCenter);

        // The body container is reduced to a plain transparent box with no border or rounding.
        // Only the rows draw dividers.
        var bodyContainer = new Style(x => x.OfType<Border>().Class("datalist-body-container"));
        bodyContainer.Setters.Add(new Setter(Border.BorderBrushProperty, TransparentBrush()));
        bodyContainer.Setters.Add(new Setter(Border.BorderThicknessProperty, new Thickness(0)));
        bodyContainer.Setters.Add(new Setter(Border.CornerRadiusProperty, new CornerRadius(0)));
        bodyContainer.Setters.Add(new Setter(Border.BackgroundProperty, TransparentBrush()));
        styles.Add(bodyContainer);

        // Each row has a 1 px bottom divider, the same padding as the header, and a hand cursor.
        // It draws column lines with the body line brush instead of the header one.
        var row = new Style(x => x.OfType<Border>().Class("datalist-row"));
        row.Setters.Add(new Setter(Border.BorderBrushProperty, Dynamic("brush-row-divider")));
        row.Setters.Add(new Setter(Border.BorderThicknessProperty, new Thickness(0, 0, 0, 1)));
        row.Setters.Add(new Setter(Decorator.PaddingProperty, Static(styles, "spacing-row-y")));
        row.Setters.Add(new Setter(Border.BackgroundProperty, TransparentBrush()));
        row.Setters.Add(new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)));
        row.Setters.Add(new Setter(TableSeparators.ShowColumnLinesProperty, true));
        row.Setters.Add(new Setter(TableSeparators.ColumnLineBrushProperty, Dynamic("brush-table-body-line")));
        row.Setters.Add(new Setter(TableSeparators.ColumnLineInsetProperty, Static(styles, "table-line-inset")));
        row.Setters.Add(new Setter(TableSeparators.CellGapProperty, Static(styles, "table-cell-gap")));
        // Animates only Background, over 120 ms. The hover colour set below therefore fades in,
        // and it fades back to transparent when the pointer leaves.
        row.Setters.Add(new Setter(Animatable.TransitionsProperty, new Transitions
        {
            new BrushTransition
            {
                Property = Border.BackgroundProperty,
                Duration = TimeSpan.FromMilliseconds(120)
            }
        }));
        styles.Add(row);

        // The pointerover pseudo-class matches only while the pointer is over the row. When it
        // stops matching, the row style's transparent background applies again through the
        // transition.
        var rowHover = new Style(x => x.OfType<Border>().Class("datalist-row").Class(":pointerover"));
        rowHover.Setters.Add(new Setter(Border.BackgroundProperty, Dynamic("color-surface-muted")));
        styles.Add(rowHover);

        var rowText = new Style(x => x.OfType<Border>().Class("datalist-row").Descendant().OfType<TextBlock>());
        rowText.Setters.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
        rowText.Setters.Add(new Setter(TextBlock.FontSizeProperty, 14d));
        rowText.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeight.Normal));
        rowText.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
        // Text wraps but stops at two lines from the shared resource. CharacterEllipsis then trims
        // the overflow of the second line with an ellipsis.
        rowText.Setters.Add(new Setter(TextBlock.MaxLinesProperty, Static(styles, "table-cell-max-lines")));
        rowText.Setters.Add(new Setter(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis));
        // These attached properties come from types in the DataList namespace, and this style
        // turns each one on for every row TextBlock. A TextBlock can opt out only by setting the
        // property locally, because local values outrank style setters.
        rowText.Setters.Add(new Setter(CellText.SingleParagraphProperty, true));
        rowText.Setters.Add(new Setter(MyanmarLineBreak.IsEnabledProperty, true));
        rowText.Setters.Add(new Setter(CellEllipsis.IsEnabledProperty, true));
        rowText.Setters.Add(new Setter(CellToolTip.IsEnabledProperty, true));
        rowText.Setters.Add(new Setter(CellCopy.IsEnabledProperty, true));
        styles.Add(rowText);

        // Where a TextBlock inside a row's ToolTip also matches the row-text style, this longer
        // selector lifts its limits. MaxLines 0 means no line limit, and trimming is turned off,
        // so the tooltip can show the full text.
        var rowToolTipText = new Style(x => x.OfType<Border>().Class("datalist-row").Descendant().OfType<ToolTip>().Descendant().OfType<TextBlock>());
        rowToolTipText.Setters.Add(new Setter(TextBlock.MaxLinesProperty, 0));
        rowToolTipText.Setters.Add(new Setter(TextBlock.TextTrimmingProperty, TextTrimming.None));
        rowToolTipText.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
        styles.Add(rowToolTipText);

        // The page-size combo box is fixed at 80 by 36 with horizontal padding only. Its content
        // is centred vertically within the 36 px height.
        var pageSizeCombo = new Style(x => x.OfType<ComboBox>().Class("datalist-pagesize-combo"));
        pageSizeCombo.Setters.Add(new Setter(Layoutable.WidthProperty, 80d));
        pageSizeCombo.Setters.Add(new Setter(Layoutable.HeightProperty, 36d));
        pageSizeCombo.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(10, 0, 10, 0)));
        pageSizeCombo.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Dynamic("color-text")));
        pageSizeCombo.Setters.Add(new Setter(ComboBox.VerticalContentAlignmentProperty, VerticalAlignment.Center));
        styles.Add(pageSizeCombo);

        // Template() reaches into the ComboBox's control template. This only has an effect if the
        // active theme's template has a Border named ContentPresenterBorder.
        var comboBorder = new Style(x => x.OfType<ComboBox>().Class("datalist-pagesize-combo").Template().OfType<Border>().Name("ContentPresenterBorder"));
        comboBorder.Setters.Add(new Setter(Border.BackgroundProperty, Dynamic("color-surface")));
        comboBorder.Setters.Add(new Setter(Border.BorderBrushProperty, Dynamic("color-border-strong")));
        comboBorder.Setters.Add(new Setter(Border.BorderThicknessProperty, new Thickness(1)));
        comboBorder.Setters.Add(new Setter(Border.CornerRadiusProperty, new CornerRadius(6)));
        styles.Add(comboBorder);

        // The hover and focus variants come after the base border style, so they override it.
        // Focus is added last, so when the box is both hovered and focused it shows the surface
        // background with the accent border.
        var comboBorderHover = new Style(x => x.OfType<ComboBox>().Class("datalist-pagesize-combo").Class(":pointerover").Template().OfType<Border>().Name("ContentPresenterBorder"));
        comboBorderHover.Setters.Add(new Setter(Border.BackgroundProperty, Dynamic("color-surface-muted")));
        comboBorderHover.Setters.Add(new Setter(Border.BorderBrushProperty, Dynamic("color-text-muted")));
        styles.Add(comboBorderHover);

        var comboBorderFocus = new Style(x => x.OfType<ComboBox>().Class("datalist-pagesize-combo").Class(":focus").Template().OfType<Border>().Name("ContentPresenterBorder"));
        comboBorderFocus.Setters.Add(new Setter(Border.BackgroundProperty, Dynamic("color-surface")));
        comboBorderFocus.Setters.Add(new Setter(Border.BorderBrushProperty, Dynamic("color-accent")));
        styles.Add(comboBorderFocus);

        // Both PathIcon and Path parts named DropDownGlyph are covered. Only the one present in
        // the template matches, so either template shape gets the text colour.
        var glyphIcon = new Style(x => x.OfType<ComboBox>().Class("datalist-pagesize-combo").Template().OfType<PathIcon>().Name("DropDownGlyph"));
        glyphIcon.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Dynamic("color-text")));
        styles.Add(glyphIcon);

        var glyphPath = new Style(x => x.OfType<ComboBox>().Class("datalist-pagesize-combo").Template().OfType<Path>().Name("DropDownGlyph"));
        glyphPath.Setters.Add(new Setter(Shape.FillProperty, Dynamic("color-text")));
        styles.Add(glyphPath);

        // This keeps the glyph in the normal text colour while hovered.
        var glyphIconHover = new Style(x => x.OfType<ComboBox>().Class("datalist-pagesize-combo").Class(":pointerover").Template().OfType<PathIcon>().Name("DropDownGlyph"));
        glyphIconHover.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Dynamic("color-text")));
        styles.Add(glyphIconHover);

        var glyphPathHover = new Style(x => x.OfType<ComboBox>().Class("datalist-pagesize-combo").Class(":pointerover").Template().OfType<Path>().Name("DropDownGlyph"));
        glyphPathHover.Setters.Add(new Setter(Shape.FillProperty, Dynamic("color-text")));
        styles.Add(glyphPathHover);

        // Focus is added after hover, so a focused combo box shows an accent-coloured glyph even
        // while hovered.
        var glyphIconFocus = new Style(x => x.OfType<ComboBox>().Class("datalist-pagesize-combo").Class(":focus").Template().OfType<PathIcon>().Name("DropDownGlyph"));
        glyphIconFocus.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Dynamic("color-accent")));
        styles.Add(glyphIconFocus);

        var glyphPathFocus = new Style(x => x.OfType<ComboBox>().Class("datalist-pagesize-combo").Class(":focus").Template().OfType<Path>().Name("DropDownGlyph"));
        glyphPathFocus.Setters.Add(new Setter(Shape.FillProperty, Dynamic("color-accent")));
        styles.Add(glyphPathFocus);

        // Attendance cells are fixed 40 by 32 buttons with no padding or border. Their content is
        // centred in both directions.
        var attendanceCell = new Style(x => x.OfType<Button>().Class("attendance-cell"));
        attendanceCell.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, TransparentBrush()));
        attendanceCell.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)));
        attendanceCell.Setters.Add(new Setter(Layoutable.WidthProperty, 40d));
        attendanceCell.Setters.Add(new Setter(Layoutable.HeightProperty, 32d));
        attendanceCell.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(0)));
        attendanceCell.Setters.Add(new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)));
        attendanceCell.Setters.Add(new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
        attendanceCell.Setters.Add(new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center));
        styles.Add(attendanceCell);

        // The hover colour and 6 px rounding go on the template's PART_ContentPresenter, the part
        // that draws the cell, rather than on the Button itself.
        var attendanceCellHover = new Style(x => x.OfType<Button>().Class("attendance-cell").Class(":pointerover").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"));
        attendanceCellHover.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, Dynamic("color-surface-strong")));
        attendanceCellHover.Setters.Add(new Setter(ContentPresenter.CornerRadiusProperty, new CornerRadius(6)));
        styles.Add(attendanceCellHover);

        // This class sets only padding, rounding, font and cursor, with no colours. Colours come
        // from the outline-primary or solid-danger class when a Button also has one of them.
        var actionButton = new Style(x => x.OfType<Button>().Class("btn-action-btn"));
        actionButton.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(12, 6, 12, 6)));
        actionButton.Setters.Add(new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(8)));
        actionButton.Setters.Add(new Setter(TemplatedControl.FontWeightProperty, FontWeight.SemiBold));
        actionButton.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, 12d));
        actionButton.Setters.Add(new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)));
        styles.Add(actionButton);

        var outlinePrimary = new Style(x => x.OfType<Button>().Class("btn-outline-primary"));
        outlinePrimary.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Dynamic("color-surface")));
        outlinePrimary.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, Dynamic("color-accent")));
        outlinePrimary.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1)));
        outlinePrimary.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Dynamic("color-accent")));
        styles.Add(outlinePrimary);

        // The button is filled with the danger colour and has no border. Its text uses the
        // on-accent text colour.
        var solidDanger = new Style(x => x.OfType<Button>().Class("btn-solid-danger"));
        solidDanger.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Dynamic("color-danger")));
        solidDanger.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)));
        solidDanger.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Dynamic("color-text-on-accent")));
        styles.Add(solidDanger);
    }

    private static ImmutableSolidColorBrush TransparentBrush()
    {
        // The value is ARGB with alpha 0, which gives fully transparent white. Each call creates a
        // new brush.
        return new ImmutableSolidColorBrush(0x00FFFFFFu);
    }

    private static DynamicResourceExtension Dynamic(string key)
    {
        // The returned extension is used as a setter value and resolves the key when the style
        // applies to a control. This lets theme resources change later without rebuilding these
        // styles.
        return new DynamicResourceExtension(key);
    }

    private static object? Static(Styles styles, string key)
    {
        // The key must already have been added at the top of Populate. This returns the stored
        // value at the moment the style is built.
        return styles.Resources[key];
    }
}
