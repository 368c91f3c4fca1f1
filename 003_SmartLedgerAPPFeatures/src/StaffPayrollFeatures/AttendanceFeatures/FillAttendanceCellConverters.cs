/*
 * Declares empty subclasses of helper converters so each has a name in this namespace; the row
 * builder's StatusBinding looks up converter resources under keys matching four of these names.
 */
using SmartLedgerAPP.Helpers;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;

// The keyed converters of FillAttendanceView: a cell's look follows its VisualState.
public class CellBackgroundConverter : FillAttendanceCellStateToBackgroundConverter { }

public class CellBorderConverter : FillAttendanceCellStateToBorderBrushConverter { }

public class CellForegroundConverter : FillAttendanceCellStateToForegroundConverter { }

public class CellIconConverter : FillAttendanceCellStateToIconConverter { }

public class TodayHighlightConverter : BoolToTodayHighlightBrushConverter { }
