using Avalonia.Media;

namespace SmartLedgerAPP.Features.Reusable.Charts;

/// <summary>
/// One row in an area chart legend.
/// </summary>
public record AreaLegendItem(int Index, IBrush Brush, string Name, double Opacity);
