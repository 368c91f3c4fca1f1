/*
 * Describes a named chart series as read-only points, with an optional color that defaults to
 * null.
 */
namespace SmartLedgerAPP.Features.Reusable.Charts;

public record ChartSeries(string Name, IReadOnlyList<ChartPoint> Points, string? Color = null);
