/*
 * Supplies the attendance row builder with static factories that each return a newly created
 * object on every call: four cell-state converters, a today-highlight converter, and a text block
 * for a row label. They share no state, so they can be called in any order and any number of
 * times.
 */
using System;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;
using SmartLedgerAPP.Helpers;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures
{
    public partial class FillAttendanceView : Window
    {
        private partial class AttendanceRowBuilder
        {
            /// <summary>
            /// Each call builds a separate converter instance, so callers holding one never share
            /// it with another caller.
            /// </summary>
            public static object BuildCellStateToBackgroundConverter(IServiceProvider serviceProvider)
            {
                return new FillAttendanceCellStateToBackgroundConverter();
            }

            public static object BuildCellStateToBorderBrushConverter(IServiceProvider serviceProvider)
            {
                return new FillAttendanceCellStateToBorderBrushConverter();
            }

            public static object BuildCellStateToForegroundConverter(IServiceProvider serviceProvider)
            {
                return new FillAttendanceCellStateToForegroundConverter();
            }

            public static object BuildCellStateToIconConverter(IServiceProvider serviceProvider)
            {
                return new FillAttendanceCellStateToIconConverter();
            }

            public static object BuildTodayHighlightBrushConverter(IServiceProvider serviceProvider)
            {
                return new BoolToTodayHighlightBrushConverter();
            }

            public static object BuildTextBlock(IServiceProvider serviceProvider)
            {
                var textBlock = new TextBlock();
                // With no explicit source, the binding reads "Label" from the text block's
                // DataContext, so it shows nothing until the host sets that context.
                textBlock.Bind(TextBlock.TextProperty, new Binding("Label"));
                return textBlock;
            }
        }
    }
}
