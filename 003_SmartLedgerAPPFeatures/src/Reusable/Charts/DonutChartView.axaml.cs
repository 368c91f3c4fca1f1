/*
 * Shows a set of labelled values as a ring chart with a total in the hole, a legend of per-item
 * shares and a hover tooltip. Render rebuilds the texts, legend and plot from the styled
 * properties, and OnPropertyChanged calls it whenever one of them changes. Pointer moves over the
 * plot are hit-tested into a slice index held in _hovered, and the plot is redrawn only when that
 * index changes. SizeRing runs separately on resize and keeps the plot square.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using ScottPlot;
using SmartLedgerAPP.Features.Reusable.DataList;
using static SmartLedgerAPP.Helpers.AppColors;

namespace SmartLedgerAPP.Features.Reusable.Charts;

/// <summary>
/// Donut breakdown: a ring with a totals label in the hole, plus a legend with
/// per-slice shares. Hover a slice to highlight it and pop a value+share tooltip.
/// </summary>
public partial class DonutChartView : UserControl
{
    public static readonly StyledProperty<string?> TitleProperty =
        AvaloniaProperty.Register<DonutChartView, string?>(nameof(Title));

    public static readonly StyledProperty<string?> SubtitleProperty =
        AvaloniaProperty.Register<DonutChartView, string?>(nameof(Subtitle));

    public static readonly StyledProperty<IReadOnlyList<ChartPoint>?> ItemsProperty =
        AvaloniaProperty.Register<DonutChartView, IReadOnlyList<ChartPoint>?>(nameof(Items));

    public static readonly StyledProperty<string?> CenterLabelProperty =
        AvaloniaProperty.Register<DonutChartView, string?>(nameof(CenterLabel), defaultValue: "စုစုပေါင်း");

    public static readonly StyledProperty<string> ValueFormatProperty =
        AvaloniaProperty.Register<DonutChartView, string>(nameof(ValueFormat), defaultValue: "N0");

    public static readonly StyledProperty<string?> EmptyTextProperty =
        AvaloniaProperty.Register<DonutChartView, string?>(nameof(EmptyText), defaultValue: "မှတ်တမ်း မရှိသေးပါ။");

    public static readonly StyledProperty<double> MaxRingSizeProperty =
        AvaloniaProperty.Register<DonutChartView, double>(nameof(MaxRingSize), defaultValue: 320);

    public string? Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string? Subtitle
    {
        get => GetValue(SubtitleProperty);
        set => SetValue(SubtitleProperty, value);
    }

    public IReadOnlyList<ChartPoint>? Items
    {
        get => GetValue(ItemsProperty);
        set => SetValue(ItemsProperty, value);
    }

    public string? CenterLabel
    {
        get => GetValue(CenterLabelProperty);
        set => SetValue(CenterLabelProperty, value);
    }

    public string ValueFormat
    {
        get => GetValue(ValueFormatProperty);
        set => SetValue(ValueFormatProperty, value);
    }

    public string? EmptyText
    {
        get => GetValue(EmptyTextProperty);
        set => SetValue(EmptyTextProperty, value);
    }

    /// <summary>Upper bound for the ring so a two-row card can't overflow its height.</summary>
    public double MaxRingSize
    {
        get => GetValue(MaxRingSizeProperty);
        set => SetValue(MaxRingSizeProperty, value);
    }

    /// <summary>
    /// Index of the highlighted slice, or -1 when none is highlighted.
    /// </summary>
    private int _hovered = -1;

    public DonutChartView()
    {
        InitializeComponent();

        // ScottPlot reads the theme when it renders, so re-render when the
        // theme variant changes.
        ActualThemeVariantChanged += (_, _) => Render();

        // Keep the plot purely presentational and drive hover from pointer position.
        PlotView.UserInputProcessor.Disable();
        // handledEventsToo lets these handlers still receive pointer events that the plot control
        // has already marked handled.
        PlotView.AddHandler(PointerMovedEvent, OnPlotPointerMoved, RoutingStrategies.Direct | RoutingStrategies.Bubble,
            handledEventsToo: true);
        PlotView.AddHandler(PointerExitedEvent, OnPlotPointerExited, RoutingStrategies.Direct | RoutingStrategies.Bubble,
            handledEventsToo: true);

        // Center the square plot on the smaller dimension so the hole stays
        // round and never leaves the card.
        RingArea.SizeChanged += (_, e) => SizeRing(e.NewSize);
        Render();
    }

    private void SizeRing(Size area)
    {
        // The side is the smaller of the area's width and height, capped at MaxRingSize and never
        // negative. For example, an area of 500 by 300 with the default cap of 320 gives a side of
        // 300.
        var size = Math.Max(0, Math.Min(Math.Min(area.Width, area.Height), MaxRingSize));
        PlotView.Width = size;
        PlotView.Height = size;

        // Scale the totals with the ring so the hole keeps breathing room.
        var holeDiameter = size * 0.83 * 0.62;
        // With a side of 300, holeDiameter is 300 × 0.83 × 0.62 = 154.38, so the box is about
        // 123.5 wide and 92.6 tall.
        CenterBox.Width = holeDiameter * 0.8;
        CenterBox.Height = holeDiameter * 0.6;
    }

    private void OnPlotPointerMoved(object? sender, PointerEventArgs e)
    {
        var points = Items ?? Array.Empty<ChartPoint>();
        var pointer = e.GetPosition(PlotView);
        // A negative index means the pointer is not over any slice. The same 0.62 is passed to
        // RenderDonut and used in SizeRing, so these three values should be kept in step.
        var index = ChartRenderer.HitTestDonut(
            PlotView.Plot, points, new Pixel(pointer.X, pointer.Y), 0.62);

        SetHovered(index);

        if (index < 0)
        {
            Tooltip.Hide();
            return;
        }

        var point = points[index];
        // The share is this slice's value over the sum of all values, formatted as a whole
        // percent. For example, values 30 and 70 give 0.3 for the first slice.
        var total = points.Sum(p => p.Value);
        var color = Brush(ChartRenderer.ColorFor(point, index));

        Tooltip.ShowAt(
            point.Label,
            [new ChartTooltipRow(color, point.Value.ToString(ValueFormat), (point.Value / total).ToString("P0"))],
            e.GetPosition(TooltipLayer),
            TooltipLayer.Bounds.Size);
    }

    private void OnPlotPointerExited(object? sender, PointerEventArgs e)
    {
        SetHovered(-1);
        Tooltip.Hide();
    }

    private void SetHovered(int index)
    {
        // The redraw is skipped while the pointer stays on the same slice, so pointer moves inside
        // one slice don't redraw the plot.
        if (index == _hovered)
            return;

        _hovered = index;
        DrawPlot();
    }

    private void DrawPlot()
    {
        ChartRenderer.RenderDonut(PlotView.Plot, Items ?? Array.Empty<ChartPoint>(), _hovered, 0.62);
        PlotView.Refresh();
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        // This handler can run before InitializeComponent has assigned the named controls, so
        // nothing is touched until PlotView exists.
        if (PlotView is null)
            return;

        // A change to the cap only resizes the ring from the current area bounds. It does not need
        // a full Render.
        if (change.Property == MaxRingSizeProperty)
            SizeRing(RingArea.Bounds.Size);

        if (change.Property == TitleProperty
            || change.Property == SubtitleProperty
            || change.Property == ItemsProperty
            || change.Property == CenterLabelProperty
            || change.Property == ValueFormatProperty
            || change.Property == EmptyTextProperty)
            Render();
    }

    private void Render()
    {
        TitleText.Text = Title;
        SubtitleText.Text = Subtitle;
        SubtitleText.IsVisible = !string.IsNullOrWhiteSpace(Subtitle);

        var points = Items ?? Array.Empty<ChartPoint>();
        var total = points.Sum(p => p.Value);
        // If the total is zero or below, the chart is hidden and the empty state is shown. The
        // same test also keeps the legend from dividing by a zero total.
        var hasData = total > 0;

        ChartArea.IsVisible = hasData;
        EmptyState.IsEmpty = !hasData;
        EmptyState.Message = EmptyText;

        TotalText.Text = total.ToString(ValueFormat);
        CenterLabelText.Text = CenterLabel;
        CenterLabelText.IsVisible = !string.IsNullOrWhiteSpace(CenterLabel);

        Legend.ItemsSource = points
            .Select((p, i) => new DonutLegendRow(
                Brush(ChartRenderer.ColorFor(p, i)),
                p.Label,
                hasData ? (p.Value / total).ToString("P0") : "-"))
            .ToList();

        // The items may have changed, so an old hover index could point past the end of the list.
        // The index is cleared here directly rather than through SetHovered, so DrawPlot runs
        // exactly once.
        _hovered = -1;
        Tooltip.Hide();
        DrawPlot();
    }
}
