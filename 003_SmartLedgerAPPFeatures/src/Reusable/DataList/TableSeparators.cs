/*
 * Draws vertical separator lines between the used columns of the first multi-column Grid inside a
 * Border, and widens cell margins to add a gap between columns. Changes to any of the attached
 * properties run Apply, which removes earlier separators, recomputes the last used column,
 * respaces the cells and then adds new lines. While ShowColumnLines is true, Apply also runs
 * whenever the Border is attached to the visual tree. Separators and respaced cells are told apart
 * by the private IsGenerated and OriginalMargin markers, so Apply can run any number of times
 * without stacking lines or margins.
 */
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Media;
using System;

namespace SmartLedgerAPP.Features.Reusable.DataList;

/// <summary>
/// Dependency-free column separators for a DataList's table Grid.
///
/// Rules:
///  - A separator is drawn only where the Grid actually has a column boundary.
///  - If EXACTLY N columns are used, draw exactly N - 1 separators.
///  - No trailing separator after the last used column.
/// </summary>
public static class TableSeparators
{
    public static readonly AttachedProperty<bool> ShowColumnLinesProperty =
        AvaloniaProperty.RegisterAttached<Border, bool>("ShowColumnLines", typeof(TableSeparators), false);

    public static readonly AttachedProperty<IBrush?> ColumnLineBrushProperty =
        AvaloniaProperty.RegisterAttached<Border, IBrush?>("ColumnLineBrush", typeof(TableSeparators));

    public static readonly AttachedProperty<double> ColumnLineThicknessProperty =
        AvaloniaProperty.RegisterAttached<Border, double>("ColumnLineThickness", typeof(TableSeparators), 1.0);

    public static readonly AttachedProperty<double> ColumnLineInsetProperty =
        AvaloniaProperty.RegisterAttached<Border, double>("ColumnLineInset", typeof(TableSeparators), 0.0);

    public static readonly AttachedProperty<double> CellGapProperty =
        AvaloniaProperty.RegisterAttached<Border, double>("CellGap", typeof(TableSeparators), 0.0);

    /// <summary>
    /// Holds each cell's margin from before the first respacing, so SpaceCells always adds the gap
    /// to that baseline instead of to a margin it already widened.
    /// </summary>
    private static readonly AttachedProperty<Thickness?> OriginalMarginProperty =
        AvaloniaProperty.RegisterAttached<Control, Thickness?>("OriginalMargin", typeof(TableSeparators), null);

    /// <summary>
    /// Marks the Rectangles this class adds, so Apply can remove them and leave them out of column
    /// counting and respacing.
    /// </summary>
    private static readonly AttachedProperty<bool> IsGeneratedProperty =
        AvaloniaProperty.RegisterAttached<Control, bool>("IsGenerated", typeof(TableSeparators), false);

    public static void SetShowColumnLines(Border b, bool v) => b.SetValue(ShowColumnLinesProperty, v);
    public static bool GetShowColumnLines(Border b) => b.GetValue(ShowColumnLinesProperty);
    public static void SetColumnLineBrush(Border b, IBrush? v) => b.SetValue(ColumnLineBrushProperty, v);
    public static IBrush? GetColumnLineBrush(Border b) => b.GetValue(ColumnLineBrushProperty);
    public static void SetColumnLineThickness(Border b, double v) => b.SetValue(ColumnLineThicknessProperty, v);
    public static double GetColumnLineThickness(Border b) => b.GetValue(ColumnLineThicknessProperty);
    public static void SetColumnLineInset(Border b, double v) => b.SetValue(ColumnLineInsetProperty, v);
    public static double GetColumnLineInset(Border b) => b.GetValue(ColumnLineInsetProperty);
    public static void SetCellGap(Border b, double v) => b.SetValue(CellGapProperty, v);
    public static double GetCellGap(Border b) => b.GetValue(CellGapProperty);

    static TableSeparators()
    {
        ShowColumnLinesProperty.Changed.AddClassHandler<Border>(static (b, _) => OnShowChanged(b));
        ColumnLineBrushProperty.Changed.AddClassHandler<Border>(static (b, _) => Apply(b));
        ColumnLineThicknessProperty.Changed.AddClassHandler<Border>(static (b, _) => Apply(b));
        ColumnLineInsetProperty.Changed.AddClassHandler<Border>(static (b, _) => Apply(b));
        CellGapProperty.Changed.AddClassHandler<Border>(static (b, _) => Apply(b));
    }

    private static void OnShowChanged(Border border)
    {
        // Removing the handler before adding it keeps at most one subscription, however often the
        // property is toggled.
        border.AttachedToVisualTree -= OnAttached;
        if (GetShowColumnLines(border))
        {
            border.AttachedToVisualTree += OnAttached;
        }

        Apply(border);
    }

    private static void OnAttached(object? sender, VisualTreeAttachmentEventArgs e)
    {
        if (sender is Border b)
        {
            Apply(b);
        }
    }

    private static void Apply(Border border)
    {
        // Only the first Grid with more than one column definition is handled; with none, nothing
        // is changed.
        var grid = border.GetLogicalDescendants().OfType<Grid>()
            .FirstOrDefault(g => g.ColumnDefinitions.Count > 1);
        if (grid == null)
        {
            return;
        }

        // Walking backwards keeps the remaining indices valid while removing.
        for (var i = grid.Children.Count - 1; i >= 0; i--)
        {
            if (grid.Children[i].GetValue(IsGeneratedProperty))
            {
                grid.Children.RemoveAt(i);
            }
        }

        var lastUsed = -1;
        foreach (var c in grid.Children)
        {
            if (!c.GetValue(IsGeneratedProperty))
            {
                lastUsed = Math.Max(lastUsed, Grid.GetColumn(c) + Grid.GetColumnSpan(c) - 1);
            }
        }

        // Clamping stops a span that runs past the last definition from counting columns that do
        // not exist; with no cells lastUsed stays -1.
        lastUsed = Math.Min(lastUsed, grid.ColumnDefinitions.Count - 1);
        SpaceCells(grid, border, lastUsed);

        // Cells are respaced and old lines removed even when lines are off, which is how switching
        // ShowColumnLines off clears them.
        if (!GetShowColumnLines(border))
        {
            return;
        }

        var brush = GetColumnLineBrush(border);
        var thickness = GetColumnLineThickness(border);
        if (brush is null || thickness <= 0 || lastUsed < 1)
        {
            return;
        }

        var inset = GetColumnLineInset(border);
        // The negative right margin pushes each line into the spacing gap and centres it there;
        // with ColumnSpacing 8 and thickness 1, half is 4.5, so the line covers 3.5 to 4.5 past
        // the column edge, centred on 4.
        var half = grid.ColumnSpacing / 2 + thickness / 2;
        // One line at the right edge of each column before lastUsed gives N - 1 lines for N used
        // columns and none after the last.
        for (var col = 0; col < lastUsed; col++)
        {
            var line = new Rectangle
            {
                Width = thickness,
                Fill = brush,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Stretch,
                Margin = new Thickness(0, inset, -half, inset),
                IsHitTestVisible = false
            };
            line.SetValue(IsGeneratedProperty, true);
            Grid.SetColumn(line, col);
            grid.Children.Add(line);
        }
    }

    private static void SpaceCells(Grid grid, Border border, int lastUsed)
    {
        var gapPx = GetCellGap(border);
        // ColumnSpacing already gives each side half its width, so only the rest of CellGap is
        // added; gap 6 with spacing 8 adds 2 per side, and a gap at or below half the spacing adds
        // nothing.
        var half = Math.Max(0, gapPx - grid.ColumnSpacing / 2);
        foreach (var child in grid.Children)
        {
            if (child.GetValue(IsGeneratedProperty))
            {
                continue;
            }

            var orig = child.GetValue(OriginalMarginProperty);
            if (orig == null)
            {
                orig = child.Margin;
                child.SetValue(OriginalMarginProperty, orig);
            }

            var col = Grid.GetColumn(child);
            var end = col + Grid.GetColumnSpan(child) - 1;
            // The first column gets no left padding and cells ending at the last used column get
            // no right padding, so the table's outer edges stay as they were.
            var left = col > 0 ? half : 0;
            var right = end < lastUsed ? half : 0;
            var o = orig.Value;
            child.Margin = new Thickness(o.Left + left, o.Top, o.Right + right, o.Bottom);
        }
    }
}
