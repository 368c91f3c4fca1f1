/*
 * Draws category labels for a ScottPlot chart as Avalonia text blocks on an overlay canvas,
 * replacing the plot's own tick text. Call Attach once; after that, every finished render posts
 * Place to the UI thread. Prepare stores the labels and whether they sit on the left or the
 * bottom, measures them, and returns the pixel size the chart should reserve for that axis. Place
 * then puts one label at each integer category position inside the current data area. It rebuilds
 * only when the data rectangle, axis limits, label count or side has changed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using ScottPlot;
using ScottPlot.Avalonia;
using ScottPlot.Rendering;
using SmartLedgerAPP.Helpers;

namespace SmartLedgerAPP.Features.Reusable.Charts;

public class ChartAxisLabels : Canvas
{
    const double LabelFontSize = 12;
    const double Gap = 8;
    const double MaxLeftWidth = 180;
    static readonly IBrush LabelBrush = AppColors.Brush("text-secondary");

    AvaPlot? _plotView;
    bool _left;

    IReadOnlyList<string> _labels = Array.Empty<string>();
    double _leftWidth;
    string _placedKey = string.Empty;

    /// <summary>
    /// The labels are not hit-testable, so pointer input reaches the plot underneath.
    /// </summary>
    public ChartAxisLabels() => IsHitTestVisible = false;

    public void Attach(AvaPlot plotView)
    {
        _plotView = plotView;
        // Place changes Children and measures text, so it is posted to the UI thread.
        plotView.Plot.RenderManager.RenderFinished +=
            (_, _) => Dispatcher.UIThread.Post(Place);
    }

    public float Prepare(IReadOnlyList<string> labels, bool left)
    {
        _labels = labels;
        _left = left;
        // Clearing the key makes the next Place rebuild, even if new labels of the same count give
        // the same geometry key.
        _placedKey = string.Empty;

        if (labels.Count == 0)
        {
            Children.Clear();
            return 0;
        }

        var sizes = labels.Select(Measure).ToList();

        if (left)
        {
            // The widest label sets the left column, capped at 180: widths 60 and 250 give 180,
            // and Prepare returns 188.
            _leftWidth = Math.Min(sizes.Max(s => s.Width), MaxLeftWidth);
            return (float)(_leftWidth + Gap);
        }

        return (float)(sizes.Max(s => s.Height) + Gap);
    }

    void Place()
    {
        if (_plotView == null) return;

        var plot = _plotView.Plot;
        var dataRect = plot.LastRender.DataRect;
        var limits = plot.Axes.GetLimits();
        // An unchanged key means the layout is the same, so renders that only change hover state
        // do not rebuild the labels.
        var key = $"{dataRect}|{limits}|{_labels.Count}|{_left}";
        if (key == _placedKey) return;
        _placedKey = key;

        // Each label's width is limited to the pixel gap between adjacent categories minus 4.
        // Categories 50 px apart allow 46 px before the ellipsis trims. A single label has no
        // limit.
        var slotWidth = _labels.Count > 1
            ? Math.Abs(plot.GetPixel(new Coordinates(1, 0)).X -
                       plot.GetPixel(new Coordinates(0, 0)).X) - 4
            : double.PositiveInfinity;

        Children.Clear();

        for (var i = 0; i < _labels.Count; i++)
        {
            var label = CreateLabel(_labels[i]);

            if (_left)
            {
                var y = plot.GetPixel(new Coordinates(0, i)).Y;
                // A label is skipped when its category falls outside the visible data area, with 1
                // px of tolerance.
                if (y < dataRect.Top - 1 || y > dataRect.Bottom + 1) continue;

                // A fixed width with right alignment lines up every label's right edge Gap pixels
                // left of the data area.
                label.Width = _leftWidth;
                label.TextAlignment = TextAlignment.Right;
                label.Measure(Size.Infinity);

                SetLeft(label, dataRect.Left - Gap - _leftWidth);
                SetTop(label, y - label.DesiredSize.Height / 2);
            }
            else
            {
                var x = plot.GetPixel(new Coordinates(i, 0)).X;
                if (x < dataRect.Left - 1 || x > dataRect.Right + 1) continue;

                // Math.Max keeps the width from going negative when categories are less than 4 px
                // apart.
                label.MaxWidth = Math.Max(slotWidth, 0);
                label.Measure(Size.Infinity);

                SetLeft(label, x - label.DesiredSize.Width / 2);
                SetTop(label, dataRect.Bottom + 4);
            }

            Children.Add(label);
        }
    }

    static TextBlock CreateLabel(string text) => new()
    {
        Text = text,
        FontSize = LabelFontSize,
        Foreground = LabelBrush,
        TextTrimming = TextTrimming.CharacterEllipsis,
    };

    /// <summary>
    /// Labels are measured with the same styling they are drawn with, so the reserved size matches
    /// what appears.
    /// </summary>
    static Size Measure(string text)
    {
        var label = CreateLabel(text);
        label.Measure(Size.Infinity);
        return label.DesiredSize;
    }
}
