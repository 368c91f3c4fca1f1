/*
 * Converters for the staff payroll views. Three map an attendance-bonus rule status to its chip's
 * label, text colour and background, naming theme colours through AppColors. Three static
 * converters format payslip decimals and flag zero.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;

namespace SmartLedgerAPP.Helpers;

/// <summary>Attendance-bonus rule status → its label.</summary>
public class RuleStatusToTextConverter : IValueConverter
{
    /// <summary>
    /// An unknown status, or null, gives an empty label.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        AttendanceBonusRuleStatus.InForce => "အသက်ဝင်နေသည်",
        AttendanceBonusRuleStatus.Scheduled => "စတင်ရန် စောင့်ဆိုင်းဆဲ",
        AttendanceBonusRuleStatus.Superseded => "အစားထိုးပြီး",
        _ => string.Empty
    };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>Attendance-bonus rule status → the text colour of its chip.</summary>
public class RuleStatusToForegroundConverter : IValueConverter
{
    /// <summary>
    /// Superseded, and any other value, share the secondary text colour.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        AttendanceBonusRuleStatus.InForce => AppColors.Brush("success"),
        AttendanceBonusRuleStatus.Scheduled => AppColors.Brush("accent-strong"),
        _ => AppColors.Brush("text-secondary")
    };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>Attendance-bonus rule status → the background of its chip.</summary>
public class RuleStatusToBrushConverter : IValueConverter
{
    /// <summary>
    /// Superseded and anything else get the strong surface shade behind the chip.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        AttendanceBonusRuleStatus.InForce => AppColors.Brush("success-subtle"),
        AttendanceBonusRuleStatus.Scheduled => AppColors.Brush("accent-subtle"),
        _ => AppColors.Brush("surface-strong")
    };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>Payslip amounts: earnings as "+1,000", deductions as "−1,000", zero as "0".</summary>
public static class PayslipConverters
{
    /// <summary>
    /// N0 with invariant culture rounds to whole units and groups thousands with commas: 1234.6
    /// becomes "+1,235".
    /// </summary>
    public static readonly IValueConverter Earning =
        new FuncValueConverter<decimal, string>(v => v == 0 ? "0" : "+" + v.ToString("N0", CultureInfo.InvariantCulture));

    /// <summary>
    /// Uses the typographic minus sign rather than a hyphen; 2500 becomes "−2,500".
    /// </summary>
    public static readonly IValueConverter Deduction =
        new FuncValueConverter<decimal, string>(v => v == 0 ? "0" : "−" + v.ToString("N0", CultureInfo.InvariantCulture));

    /// <summary>
    /// True only for an exact zero; 0.00m counts as zero too.
    /// </summary>
    public static readonly IValueConverter IsZero = new FuncValueConverter<decimal, bool>(v => v == 0);
}
