/*
 * Holds one donut legend entry: brush, label and already-formatted percent text.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using ScottPlot;

namespace SmartLedgerAPP.Features.Reusable.Charts;

public record DonutLegendRow(IBrush Brush, string Label, string PercentText);
