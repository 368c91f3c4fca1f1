using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace SmartLedgerAPP.Features.Reusable.Charts;

public partial class ChartTooltip : UserControl
{
    private const double CursorGap = 14;

    public ChartTooltip() => InitializeComponent();

    /// <summary>Muestra el contenido junto al cursor, clampeando a los límites de la gráfica.</summary>
    public void ShowAt(string title, IReadOnlyList<ChartTooltipRow> rows, Point pointer, Size area)
    {
        TitleText.Text = title;
        Rows.ItemsSource = rows;
        IsVisible = true;

        // Set content and visibility first: a hidden control measures to zero, and DesiredSize
        // must include the new rows.
        Measure(Size.Infinity);
        Size size = DesiredSize;

        // E.g. pointer.X 300, width 120, area 400: 434 overflows, so left flips to 166.
        double left = pointer.X + CursorGap;
        if (left + size.Width > area.Width)
            left = pointer.X - CursorGap - size.Width;

        double top = pointer.Y + CursorGap;
        if (top + size.Height > area.Height)
            top = pointer.Y - CursorGap - size.Height;

        // Only left and top are clamped, for when the flipped side also overflows.
        Canvas.SetLeft(this, Math.Max(0, left));
        Canvas.SetTop(this, Math.Max(0, top));
    }

    public void Hide() => IsVisible = false;
}

/// <summary>Un renglón del tooltip: swatch + etiqueta + valor.</summary>
/// <param name="Brush">Swatch del color de la serie (null en líneas/áreas).</param>
public record ChartTooltipRow(IBrush? Brush, string Label, string Value);
