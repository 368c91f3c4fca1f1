namespace SmartLedgerAPP.Features.Reusable.Charts;

/// <summary>
/// Color overrides the palette colour chosen by series index.
/// </summary>
public record ChartSeries(string Name, IReadOnlyList<ChartPoint> Points, string? Color = null);
