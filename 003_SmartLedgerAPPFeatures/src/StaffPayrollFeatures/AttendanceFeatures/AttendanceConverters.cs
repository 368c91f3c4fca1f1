/*
 * One-way value converters for the attendance views. The string statuses PRESENT and ABSENT and
 * plain booleans map to marks, colours and opacities, and anything unrecognised falls to a neutral
 * default. The fill-attendance cell converters share an abstract base that accepts only a
 * FillAttendanceCellVisualState and asks each subclass for that state's background, border,
 * foreground or icon. Each colour conversion builds a fresh brush from the current theme through
 * AppColors.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;
using SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;

namespace SmartLedgerAPP.Helpers;

// Converters of the attendance views, in the Helpers namespace the views name; kept in this folder
// because they build with it.

/// <summary>Attendance status ("PRESENT"/"ABSENT"/none) → the mark shown in the weekly grid.</summary>
public class AttendanceStatusToIconConverter : IValueConverter
{
    /// <summary>
    /// Matching is exact and case-sensitive, so null or "present" both show the dot.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        "PRESENT" => "✓",
        "ABSENT" => "✕",
        _ => "·"
    };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>Attendance status → the colour of its mark.</summary>
public class AttendanceStatusToColorConverter : IValueConverter
{
    /// <summary>
    /// Unmarked days are muted to match their dot mark.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        "PRESENT" => AppColors.Brush("success"),
        "ABSENT" => AppColors.Brush("danger"),
        _ => AppColors.Brush("text-muted")
    };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>True (bonus kept) → success badge, false → danger badge.</summary>
public class BoolToBonusBrushConverter : IValueConverter
{
    /// <summary>
    /// Only a boxed true counts; null and false both give the danger colour.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        AppColors.Brush(value is true ? "success" : "danger");

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>True (bonus kept) → "✓", false → "✕".</summary>
public class BoolToBonusIconConverter : IValueConverter
{
    /// <summary>
    /// Null shows "✕" as well, the same as false.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is true ? "✓" : "✕";

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>True (dimmed) → faint opacity, false → full.</summary>
public class BoolToDimOpacityConverter : IValueConverter
{
    /// <summary>
    /// 0.4 opacity dims the item; null counts as not dimmed.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is true ? 0.4 : 1.0;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>True (today) → a soft accent behind the day header, false → none.</summary>
public class BoolToTodayHighlightBrushConverter : IValueConverter
{
    /// <summary>
    /// Any value other than true gives the transparent brush, not null.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is true ? AppColors.Brush("accent-subtle") : Brushes.Transparent;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>
/// The look of a fill-attendance cell: saved marks are filled, unsaved ones are light with a
/// coloured edge, locked days are plain.
/// </summary>
public abstract class FillAttendanceCellStateConverter : IValueConverter
{
    /// <summary>
    /// Called only with a real state; the base turns any other value into null before this is
    /// reached.
    /// </summary>
    protected abstract object? For(FillAttendanceCellVisualState state);

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is FillAttendanceCellVisualState state ? For(state) : null;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

public class FillAttendanceCellStateToBackgroundConverter : FillAttendanceCellStateConverter
{
    /// <summary>
    /// Saved marks get a solid fill and unsaved ones the subtle shade; Future days are greyed;
    /// BeforeJoin and any state not listed get a transparent fill.
    /// </summary>
    protected override object? For(FillAttendanceCellVisualState state) => state switch
    {
        FillAttendanceCellVisualState.SavedPresent => AppColors.Brush("success"),
        FillAttendanceCellVisualState.SavedAbsent => AppColors.Brush("danger"),
        FillAttendanceCellVisualState.UnsavedPresent => AppColors.Brush("success-subtle"),
        FillAttendanceCellVisualState.UnsavedAbsent => AppColors.Brush("danger-subtle"),
        FillAttendanceCellVisualState.Future => AppColors.Brush("surface-muted"),
        _ => Brushes.Transparent
    };
}

public class FillAttendanceCellStateToBorderBrushConverter : FillAttendanceCellStateConverter
{
    /// <summary>
    /// Saved and unsaved marks share the status colour on the edge, so an unsaved mark differs by
    /// its light fill and coloured text.
    /// </summary>
    protected override object? For(FillAttendanceCellVisualState state) => state switch
    {
        FillAttendanceCellVisualState.SavedPresent or FillAttendanceCellVisualState.UnsavedPresent => AppColors.Brush("success"),
        FillAttendanceCellVisualState.SavedAbsent or FillAttendanceCellVisualState.UnsavedAbsent => AppColors.Brush("danger"),
        _ => AppColors.Brush("border")
    };
}

public class FillAttendanceCellStateToForegroundConverter : FillAttendanceCellStateConverter
{
    /// <summary>
    /// Saved marks sit on a solid status fill, so they use the on-accent text colour; unsaved marks
    /// take the status colour itself.
    /// </summary>
    protected override object? For(FillAttendanceCellVisualState state) => state switch
    {
        FillAttendanceCellVisualState.SavedPresent or FillAttendanceCellVisualState.SavedAbsent => AppColors.Brush("text-on-accent"),
        FillAttendanceCellVisualState.UnsavedPresent => AppColors.Brush("success"),
        FillAttendanceCellVisualState.UnsavedAbsent => AppColors.Brush("danger"),
        _ => AppColors.Brush("text-muted")
    };
}

public class FillAttendanceCellStateToIconConverter : FillAttendanceCellStateConverter
{
    /// <summary>
    /// BeforeJoin shows a dash; Future and any other unmarked state show nothing.
    /// </summary>
    protected override object? For(FillAttendanceCellVisualState state) => state switch
    {
        FillAttendanceCellVisualState.SavedPresent or FillAttendanceCellVisualState.UnsavedPresent => "✓",
        FillAttendanceCellVisualState.SavedAbsent or FillAttendanceCellVisualState.UnsavedAbsent => "✕",
        FillAttendanceCellVisualState.BeforeJoin => "–",
        _ => string.Empty
    };
}
