/*
 * Draws a bar chart whose styled properties all lead to Render. Render updates the title, subtitle
 * and empty state, clears any hover, then calls DrawPlot. DrawPlot gets the category labels in the
 * order ChartRenderer.BarsInPositionOrder gives, lets AxisLabels work out padding from them, and
 * passes that padding to ChartRenderer.RenderBars along with the hovered index. Pointer moves over
 * the plot are hit-tested with ChartRenderer.HitTestBars; the hovered index is stored in _hovered
 * and shown in a tooltip. Each Render resets _hovered to -1.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

namespace SmartLedgerAPP.Features.Reusable.Charts;

/// <summary>
/// Reusable vertical or horizontal bar chart. Set Horizontal = true for a
/// horizontal orientation.
///
/// Usage:
///   &lt;charts:BarChartView Title="..." Items="{Binding ...}" /&gt;
/// </summary>
public partial class BarChartView : UserControl
{
    public static readonly StyledProperty<string?> TitleProperty =
        AvaloniaProperty.Register<BarChartView, string?>(nameof(Title));

    public static readonly StyledProperty<string?> SubtitleProperty =
        AvaloniaProperty.Register<BarChartView, string?>(nameof(Subtitle));

    public static readonly StyledProperty<IReadOnlyList<ChartPoint>?> ItemsProperty =
        AvaloniaProperty.Register<BarChartView, IReadOnlyList<ChartPoint>?>(nameof(Items));

    public static readonly StyledProperty<bool> HorizontalProperty =
        AvaloniaProperty.Register<BarChartView, bool>(nameof(Horizontal), false);

    public static readonly StyledProperty<bool> ShowValueAxisProperty =
        AvaloniaProperty.Register<BarChartView, bool>(nameof(ShowValueAxis), false);

    /// <summary>
    /// Passed unchanged to ChartRenderer.RenderBars; how the name maps to a brush is decided there.
    /// </summary>
    public static readonly StyledProperty<string> BarColorProperty =
        AvaloniaProperty.Register<BarChartView, string>(nameof(BarColor), "accent");

    /// <summary>
    /// Used for the tooltip value and also passed to RenderBars. With "N0", 1234.5 is shown as
    /// "1,235" in an English culture.
    /// </summary>
    public static readonly StyledProperty<string> ValueFormatProperty =
        AvaloniaProperty.Register<BarChartView, string>(nameof(ValueFormat), "N0");

    public static readonly StyledProperty<string> EmptyTextProperty =
        AvaloniaProperty.Register<BarChartView, string>(nameof(EmptyText), "မှတ်တမ်း မရှိသေးပါ။");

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

    public bool Horizontal
    {
        get => GetValue(HorizontalProperty);
        set => SetValue(HorizontalProperty, value);
    }

    public bool ShowValueAxis
    {
        get => GetValue(ShowValueAxisProperty);
        set => SetValue(ShowValueAxisProperty, value);
    }

    public string BarColor
    {
        get => GetValue(BarColorProperty);
        set => SetValue(BarColorProperty, value);
    }

    public string ValueFormat
    {
        get => GetValue(ValueFormatProperty);
        set => SetValue(ValueFormatProperty, value);
    }

    public string EmptyText
    {
        get => GetValue(EmptyTextProperty);
        set => SetValue(EmptyTextProperty, value);
    }

    // Hovered bar index (-1 = none); re-draws the highlight.
    private int _hovered = -1;

    public BarChartView()
    {
        InitializeComponent();

        // https://docs.avaloniaui.net/docs/application/styling-applications#get-notified-of-theme-changes
        ActualThemeVariantChanged += (_, _) => Render();

        // Turns off the plot's own mouse handling so the chart cannot be panned or zoomed; this
        // control handles pointer input only for hover.
        PlotView.UserInputProcessor.Disable();

        // The final true argument makes these handlers run even when PlotView has already marked
        // the pointer event as handled.
        PlotView.AddHandler(InputElement.PointerMovedEvent, OnPlotPointerMoved,
            Avalonia.Interactivity.RoutingStrategies.Direct | Avalonia.Interactivity.RoutingStrategies.Bubble, true);
        PlotView.AddHandler(InputElement.PointerExitedEvent, OnPlotPointerExited,
            Avalonia.Interactivity.RoutingStrategies.Direct | Avalonia.Interactivity.RoutingStrategies.Bubble, true);

        // Must be attached before the first Render, because DrawPlot calls AxisLabels.Prepare.
        AxisLabels.Attach(PlotView);
        // Initial paint. OnPropertyChanged skips property changes made before the named controls
        // exist.
        Render();
    }

    private void OnPlotPointerMoved(object? sender, PointerEventArgs e)
    {
        var items = Items ?? Array.Empty<ChartPoint>();
        var pos = e.GetPosition(PlotView);
        var index = ChartRenderer.HitTestBars(
            PlotView.Plot, items, Horizontal, new ScottPlot.Pixel((float)pos.X, (float)pos.Y));

        // Runs before the tooltip branch, so the highlight is also cleared when the pointer is not
        // over a bar.
        SetHovered(index);

        if (index < 0)
        {
            Tooltip.Hide();
            return;
        }

        var point = items[index];
        // The single tooltip row uses Title as its label and ValueFormat for the value. The
        // position is taken relative to TooltipLayer, and its size is passed too.
        Tooltip.ShowAt(
            point.Label,
            [new ChartTooltipRow(null, Title ?? string.Empty, point.Value.ToString(ValueFormat))],
            e.GetPosition(TooltipLayer),
            TooltipLayer.Bounds.Size);
    }

    private void OnPlotPointerExited(object? sender, PointerEventArgs e)
    {
        SetHovered(-1);
        Tooltip.Hide();
    }

    /// <summary>Re-draws the bars when the hovered index changes.</summary>
    private void SetHovered(int index)
    {
        // Moving the pointer inside the same bar keeps the same index, so DrawPlot runs only when
        // the pointer enters or leaves a bar.
        if (index == _hovered)
            return;

        _hovered = index;
        DrawPlot();
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        // The named controls are still null until InitializeComponent has run —
        // just skip, the constructor's Render() handles the initial paint.
        if (PlotView is null)
            return;

        // A change to any of these eight properties triggers a full Render, which also clears the
        // hover and the tooltip.
        if (change.Property == TitleProperty ||
            change.Property == SubtitleProperty ||
            change.Property == ItemsProperty ||
            change.Property == HorizontalProperty ||
            change.Property == ShowValueAxisProperty ||
            change.Property == BarColorProperty ||
            change.Property == ValueFormatProperty ||
            change.Property == EmptyTextProperty)
        {
            Render();
        }
    }

    private void Render()
    {
        TitleText.Text = Title;
        SubtitleText.Text = Subtitle;
        SubtitleText.IsVisible = !string.IsNullOrWhiteSpace(Subtitle);

        var items = Items ?? Array.Empty<ChartPoint>();
        var hasData = items.Count > 0;

        // An empty or null Items list hides the plot and shows EmptyState with EmptyText.
        PlotView.IsVisible = hasData;

        EmptyState.IsEmpty = !hasData;
        EmptyState.Message = EmptyText;

        // New items or a new orientation can leave an old index pointing at a different bar or
        // past the end of the list, so it is reset before redrawing.
        _hovered = -1;
        Tooltip.Hide();

        DrawPlot();
    }

    private void DrawPlot()
    {
        var items = Items ?? Array.Empty<ChartPoint>();
        // Labels are put in on-screen position order for the current orientation, so the labels
        // AxisLabels prepares match where the bars are drawn.
        var categories = ChartRenderer.BarsInPositionOrder(items, Horizontal).Select(p => p.Label).ToList();
        var pad = AxisLabels.Prepare(categories, Horizontal);

        ChartRenderer.RenderBars(
            PlotView.Plot,
            items,
            Horizontal,
            BarColor,
            ValueFormat,
            pad,
            ShowValueAxis,
            _hovered);

        // Changes to PlotView.Plot appear on screen only after Refresh.
        PlotView.Refresh();
    }
}
