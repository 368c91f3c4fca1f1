namespace SmartLedgerAPP.Features.Reusable.Charts;

/// <summary>
/// Holds one labelled value and an optional theme color name.
/// </summary>
public record ChartPoint(string Label, double Value, string? Color = null);
