/*
 * Maps a line's type text to a theme brush for Avalonia bindings: exactly "DEDUCTION" gives the
 * danger brush, and anything else, including null or a non-string value, gives the success brush.
 * The binding is one-way, because ConvertBack throws.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using SmartLedgerAPP.Helpers;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.BenefitDeductionFeatures;

/// <summary>A line's Type → green for a benefit, red for a deduction.</summary>
public sealed class BenefitDeductionTypeToColorConverter : IValueConverter
{
    public static readonly BenefitDeductionTypeToColorConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        AppColors.Brush(value as string == "DEDUCTION" ? "danger" : "success");

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
