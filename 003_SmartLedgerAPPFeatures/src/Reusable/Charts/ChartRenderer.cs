/*
 * Renders bar, donut and area charts onto a ScottPlot plot using named app theme colors, and maps
 * a pointer pixel back to the index of the point under it. Each Render method clears the plot,
 * applies the shared base style and then adds its plottables. Category axes get blank ticks plus a
 * reserved size, so category text has to be drawn separately. Each hit test inverts the geometry
 * of its matching render, so both must get the same arguments. RenderArea returns an AreaHover
 * that ShowAreaHover later updates; the changes appear on the next render.
 */
using SmartLedgerAPP.Helpers;
using Color = ScottPlot.Color;

namespace SmartLedgerAPP.Features.Reusable.Charts;

public static class ChartRenderer
{
    /// <summary>
    /// These are theme color names resolved through AppColors, not literal colors.
    /// </summary>
    public const string PrimaryBlue = "accent";
    private const string TextSecondary = "text-secondary";
    private const string GridLine = "border";

    /// <summary>
    /// The hole is this fraction of the outer radius. RenderDonut and HitTestDonut both default to
    /// it, so their ring bounds agree.
    /// </summary>
    public const double DonutHoleFraction = 0.62;
    /// <summary>
    /// This offset is applied as the pie's rotation and subtracted again in HitTestDonut, so
    /// pointer angles line up with the drawn slices.
    /// </summary>
    public const double DonutStartDegrees = -90;

    public static Color Resolve(string name)
    {
        var color = AppColors.Color(name);
        return new Color(color.R, color.G, color.B, color.A);
    }

    /// <summary>
    /// An explicit color wins. Otherwise the palette cycles by index, so index 9 with 8 entries
    /// gives "info".
    /// </summary>
    public static string ColorFor(ChartPoint point, int index) =>
        !string.IsNullOrWhiteSpace(point.Color) ? point.Color : Palette[index % Palette.Length];

    public static readonly string[] Palette =
    [
        "accent", "info", "warning", "accent-strong", "success", "text-muted", "danger", "text-secondary"
    ];

    /// <summary>
    /// highlight indexes points in caller order; every other bar is faded when it is non-negative.
    /// </summary>
    public static void RenderBars(ScottPlot.Plot plot, IReadOnlyList<ChartPoint> points, bool horizontal, string barColor,
        string valueFormat, float categoryAxisSize, bool showValueAxis = false, int highlight = -1)
    {
        plot.Clear();
        ApplyBaseStyle(plot);

        if (points.Count == 0) return;

        // Horizontal bars are reversed, so the first point gets the highest position and appears
        // at the top of the y axis.
        var ordered = BarsInPositionOrder(points, horizontal);
        // The highlight is mapped into reversed order: with 5 points, highlight 1 becomes position
        // 3.
        var orderedHighlight = highlight < 0 ? -1 : (horizontal ? points.Count - 1 - highlight : highlight);

        var bars = ordered.Select((p, i) => new ScottPlot.Bar
        {
            Position = i,
            Value = p.Value,
            FillColor = Fade(Resolve(string.IsNullOrWhiteSpace(p.Color) ? barColor : p.Color), orderedHighlight >= 0 && i != orderedHighlight),
            LineWidth = 0,
            Size = 0.6,
            Label = showValueAxis ? string.Empty : p.Value.ToString(valueFormat),
        }).ToList();

        var barPlot = plot.Add.Bars(bars);
        barPlot.Horizontal = horizontal;
        barPlot.ValueLabelStyle.ForeColor = Resolve(TextSecondary);
        barPlot.ValueLabelStyle.FontSize = 12;

        // A larger margin on the value side leaves room for the value text printed at the bar
        // ends.
        var edge = showValueAxis ? 0.05 : 0.15;
        if (horizontal)
        {
            UseCategoryAxis(plot.Axes.Left, ordered.Count, categoryAxisSize);
            plot.Axes.Margins(0, edge, 0.07, 0.07);
            plot.Grid.YAxisStyle.MajorLineStyle.IsVisible = false;
        }
        else
        {
            UseCategoryAxis(plot.Axes.Bottom, ordered.Count, categoryAxisSize);
            plot.Axes.Margins(0.05, 0.05, 0, edge);
            plot.Grid.XAxisStyle.MajorLineStyle.IsVisible = false;
        }

        ScottPlot.IAxis valueAxis = horizontal ? plot.Axes.Bottom : plot.Axes.Left;
        if (showValueAxis)
        {
            valueAxis.TickGenerator = new ScottPlot.TickGenerators.NumericAutomatic
            {
                LabelFormatter = v => v.ToString(valueFormat)
            };
        }
        else
        {
            // The value axis text is hidden when the values are printed on the bars instead.
            valueAxis.TickLabelStyle.IsVisible = false;
        }
    }

    public static List<ChartPoint> BarsInPositionOrder(IReadOnlyList<ChartPoint> points, bool horizontal) =>
        horizontal ? points.Reverse().ToList() : points.ToList();

    public static int HitTestBars(ScottPlot.Plot plot, IReadOnlyList<ChartPoint> points, bool horizontal, ScottPlot.Pixel pixel)
    {
        if (points.Count == 0 || !plot.LastRender.DataRect.Contains(pixel)) return -1;

        var coords = plot.GetCoordinates(pixel);
        // Rounding snaps to the nearest category. With 4 horizontal points, Y=2.4 gives position
        // 2, which maps back to index 1.
        var position = (int)Math.Round(horizontal ? coords.Y : coords.X);
        if (position < 0 || position >= points.Count) return -1;

        return horizontal ? points.Count - 1 - position : position;
    }

    public static void RenderDonut(ScottPlot.Plot plot, IReadOnlyList<ChartPoint> points, int highlight = -1,
        double holeFraction = DonutHoleFraction)
    {
        plot.Clear();
        ApplyBaseStyle(plot);
        plot.Axes.Frameless();
        plot.HideGrid();

        // The index is taken before filtering, so colors and the highlight follow the caller's
        // indices. Slices with zero or negative values are dropped.
        var slices = points
            .Select((p, i) => new ScottPlot.PieSlice
            {
                Value = p.Value,
                FillColor = Fade(Resolve(ColorFor(p, i)), highlight >= 0 && i != highlight),
            })
            .Where(s => s.Value > 0)
            .ToList();

        if (slices.Count == 0) return;

        var pie = plot.Add.Pie(slices);
        pie.DonutFraction = holeFraction;
        pie.Rotation = ScottPlot.Angle.FromDegrees(DonutStartDegrees);
        pie.LineWidth = 2;
        pie.LineColor = Resolve("surface");
        // Square units keep the ring circular, which the radius check in HitTestDonut relies on.
        plot.Axes.SquareUnits();
    }

    public static int HitTestDonut(ScottPlot.Plot plot, IReadOnlyList<ChartPoint> points, ScottPlot.Pixel pixel,
        double holeFraction = DonutHoleFraction)
    {
        // Only positive values count, matching the slices that were drawn.
        var total = points.Where(p => p.Value > 0).Sum(p => p.Value);
        if (total <= 0) return -1;

        var center = plot.GetPixel(ScottPlot.Coordinates.Origin);
        // The outer radius is one plot unit from the origin, measured in pixels; taking the
        // smaller of both axes covers any unequal scaling.
        var radius = Math.Min(
            Math.Abs(plot.GetPixel(new ScottPlot.Coordinates(1, 0)).X - center.X),
            Math.Abs(plot.GetPixel(new ScottPlot.Coordinates(0, 1)).Y - center.Y));

        var offsetX = pixel.X - center.X;
        var offsetY = pixel.Y - center.Y;
        var distance = Math.Sqrt(offsetX * offsetX + offsetY * offsetY);
        if (distance > radius || distance < radius * holeFraction) return -1;

        // The angle is shifted by the start offset and normalized into 0 to 360, so -30 becomes
        // 330.
        var angle = Math.Atan2(offsetY, offsetX) * 180 / Math.PI - DonutStartDegrees;
        angle = (angle % 360 + 360) % 360;

        var start = 0.0;
        // The loop walks cumulative sweeps: values 1 and 3 give 90 and 270 degrees, so an angle of
        // 100 returns index 1. Skipped points still keep their own indices.
        for (var i = 0; i < points.Count; i++)
        {
            if (points[i].Value <= 0) continue;
            var sweep = points[i].Value / total * 360;
            if (angle < start + sweep) return i;
            start += sweep;
        }

        return -1;
    }

    public static string ColorFor(ChartSeries series, int index) =>
        !string.IsNullOrWhiteSpace(series.Color) ? series.Color : Palette[index % Palette.Length];

    /// <summary>
    /// Labels from all series are merged in first-seen order; each label's position in this list
    /// becomes its x coordinate.
    /// </summary>
    public static List<string> AxisLabels(IReadOnlyList<ChartSeries> series) =>
        series.SelectMany(s => s.Points).Select(p => p.Label).Distinct().ToList();

    /// <summary>
    /// hidden holds series indices to skip. Visible series keep their original index, so their
    /// palette colors stay stable when others are hidden.
    /// </summary>
    public static AreaHover RenderArea(ScottPlot.Plot plot, IReadOnlyList<ChartSeries> series, string valueFormat,
        float categoryAxisSize, IReadOnlySet<int>? hidden = null)
    {
        plot.Clear();
        ApplyBaseStyle(plot);

        var labels = AxisLabels(series);
        var hover = new AreaHover(labels);
        if (labels.Count == 0) return hover;

        var xs = Enumerable.Range(0, labels.Count).Select(i => (double)i).ToArray();
        var maximum = 0.0;

        // The guide and the markers start hidden; ShowAreaHover toggles and moves them.
        hover.Guide = plot.Add.VerticalLine(0);
        hover.Guide.Color = Resolve(TextSecondary).WithAlpha(0.5);
        hover.Guide.LineWidth = 1;
        hover.Guide.LinePattern = ScottPlot.LinePattern.Dashed;
        hover.Guide.IsVisible = false;

        var markers = new List<ScottPlot.Plottables.Marker>();

        for (var i = 0; i < series.Count; i++)
        {
            if (hidden?.Contains(i) == true) continue;

            var ys = AreaValues(series[i], labels);
            maximum = Math.Max(maximum, ys.Max());

            var color = Resolve(ColorFor(series[i], i));
            var scatter = plot.Add.Scatter(xs, ys);
            scatter.Color = color;
            scatter.LineWidth = 2;
            // A single point draws no line, so it gets a larger marker.
            scatter.MarkerSize = labels.Count > 1 ? 5 : 8;
            scatter.FillY = true;
            scatter.FillYValue = 0;
            scatter.FillYColor = color.WithAlpha(0.15);

            // This hover marker is a placeholder at the origin until ShowAreaHover positions it.
            var marker = plot.Add.Marker(0, 0, ScottPlot.MarkerShape.FilledCircle, 11, color);
            marker.MarkerStyle.OutlineColor = Resolve("surface");
            marker.MarkerStyle.OutlineWidth = 2;
            marker.IsVisible = false;
            markers.Add(marker);

            hover.Lines.Add(new AreaHoverLine(i, scatter, marker, ys));
        }

        UseCategoryAxis(plot.Axes.Bottom, labels.Count, categoryAxisSize);
        plot.Axes.Left.TickGenerator = new ScottPlot.TickGenerators.NumericAutomatic
        {
            LabelFormatter = v => v.ToString(valueFormat)
        };

        plot.Grid.XAxisStyle.MajorLineStyle.IsVisible = false;

        // The x range pads 0.1 on each side, so 3 labels span -0.1 to 2.1. The y range tops out at
        // 110% of the peak, or 1 when there are no positive values.
        plot.Axes.SetLimits(-0.1, labels.Count - 0.9, 0, maximum > 0 ? maximum * 1.1 : 1);

        // The markers are moved above every scatter so hover dots draw over the fills.
        foreach (var marker in markers) plot.MoveToFront(marker);

        return hover;
    }

    public static double[] AreaValues(ChartSeries series, IReadOnlyList<string> labels)
    {
        // Duplicate labels within a series are summed, and labels the series lacks become 0.
        var byLabel = series.Points.GroupBy(p => p.Label)
            .ToDictionary(g => g.Key, g => g.Sum(p => p.Value));
        return labels.Select(l => byLabel.GetValueOrDefault(l)).ToArray();
    }

    public static int HitTestArea(ScottPlot.Plot plot, AreaHover hover, ScottPlot.Pixel pixel)
    {
        if (hover.Lines.Count == 0 || !plot.LastRender.DataRect.Contains(pixel)) return -1;

        // All lines share the same xs, so the first visible line is enough to find the nearest
        // category; the distance is unlimited.
        var point = hover.Lines[0].Scatter.GetNearestX(plot.GetCoordinates(pixel), plot.LastRender, float.MaxValue);
        return point.IsReal ? point.Index : -1;
    }

    public static void ShowAreaHover(AreaHover hover, int index)
    {
        // An out-of-range index, such as -1, hides the guide and all markers.
        var active = index >= 0 && index < hover.Labels.Count;

        if (hover.Guide != null)
        {
            hover.Guide.IsVisible = active;
            if (active) hover.Guide.X = index;
        }

        foreach (var line in hover.Lines)
        {
            line.Marker.IsVisible = active;
            if (active) line.Marker.Location = new ScottPlot.Coordinates(index, line.Values[index]);
        }
    }

    private static Color Fade(Color color, bool fade) => fade ? color.WithAlpha(0.3) : color;

    /// <summary>
    /// Tick generators and visibility are reset here because an earlier render on the same plot may
    /// have left category ticks or formatters in place.
    /// </summary>
    private static void ApplyBaseStyle(ScottPlot.Plot plot)
    {
        plot.FigureBackground.Color = ScottPlot.Colors.Transparent;
        plot.DataBackground.Color = ScottPlot.Colors.Transparent;

        plot.Axes.Bottom.TickGenerator = new ScottPlot.TickGenerators.NumericAutomatic();
        plot.Axes.Left.TickGenerator = new ScottPlot.TickGenerators.NumericAutomatic();

        foreach (var axis in plot.Axes.GetAxes())
        {
            axis.FrameLineStyle.Width = 0;
            axis.MajorTickStyle.Length = 0;
            axis.MinorTickStyle.Length = 0;
            axis.TickLabelStyle.IsVisible = true;
            axis.TickLabelStyle.FontSize = 12;
            axis.TickLabelStyle.ForeColor = Resolve(TextSecondary);
        }

        plot.Grid.XAxisStyle.MajorLineStyle.IsVisible = true;
        plot.Grid.YAxisStyle.MajorLineStyle.IsVisible = true;
        plot.Grid.MajorLineColor = Resolve(GridLine);
        plot.Grid.MajorLineWidth = 1;

        // A size reserved by an earlier category axis is cleared; UseCategoryAxis sets it again
        // where it is needed.
        foreach (var axis in plot.Axes.GetAxes())
        {
            axis.MinimumSize = 0;
        }
    }

    private static void UseCategoryAxis(ScottPlot.IAxis axis, int count, float reservedSize)
    {
        var ticks = Enumerable.Range(0, count).Select(i => (double)i).ToArray();
        // Blank tick text keeps a tick at each integer category while the axis reserves
        // reservedSize pixels for text drawn elsewhere.
        axis.SetTicks(ticks, Enumerable.Repeat(string.Empty, count).ToArray());
        axis.TickLabelStyle.IsVisible = false;
        axis.MinimumSize = reservedSize;
    }
}
