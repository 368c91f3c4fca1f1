/*
 * Holds the state that draws and moves an area chart's hover guide line and its per-series
 * markers.
 */
using ScottPlot.Plottables;

namespace SmartLedgerAPP.Features.Reusable.Charts;

public sealed class AreaHover
{
    public AreaHover(IReadOnlyList<string> labels)
    {
        Labels = labels;
        Lines = [];
    }

    public IReadOnlyList<string> Labels { get; }
    public VerticalLine? Guide { get; set; }
    public List<AreaHoverLine> Lines { get; }
}
