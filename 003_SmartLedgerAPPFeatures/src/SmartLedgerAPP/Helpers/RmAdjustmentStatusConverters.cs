using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace SmartLedgerAPP.Helpers;

/// <summary>
/// The adjustment status chip (RmAdjustmentListView): PENDING waits (warning), RETURNED is shipped back
/// (info), COMPLETED is done (success); any other value shows as PENDING, as its label does.
/// </summary>
public sealed class RmAdjustmentStatusToBrushConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        AppColors.Brush(value switch
        {
            "RETURNED" => "info",
            "COMPLETED" => "success",
            _ => "warning",
        });

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>The background of the adjustment status chip, the subtle shade of its text colour.</summary>
public sealed class RmAdjustmentStatusToBackgroundConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        AppColors.Brush(value switch
        {
            "RETURNED" => "accent-subtle",
            "COMPLETED" => "success-subtle",
            _ => "warning-subtle",
        });

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
