/*
 * Groups a series index with its ScottPlot scatter plottable, a marker and that series' raw
 * values.
 */
using ScottPlot.Plottables;
namespace SmartLedgerAPP.Features.Reusable.Charts;
public record AreaHoverLine(int SeriesIndex, Scatter Scatter, Marker Marker, double[] Values);
