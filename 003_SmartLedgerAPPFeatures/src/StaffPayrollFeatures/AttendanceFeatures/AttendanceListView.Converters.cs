/*
 * Static factory methods nested in the attendance list view each return either a new value
 * converter or a text block, typed only as object. Every call creates a separate instance, so
 * results share no state.
 */
using System;
using Avalonia.Controls;
using Avalonia.Data;
using SmartLedgerAPP.Helpers;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures
{
    public partial class AttendanceListView : UserControl
    {
        private partial class XamlBuildClosures
        {
            public static object BuildStatusIconConverter(IServiceProvider serviceProvider)
            {
                return new AttendanceStatusToIconConverter();
            }

            public static object BuildStatusColorConverter(IServiceProvider serviceProvider)
            {
                return new AttendanceStatusToColorConverter();
            }

            public static object BuildBonusBrushConverter(IServiceProvider serviceProvider)
            {
                return new BoolToBonusBrushConverter();
            }

            public static object BuildBonusIconConverter(IServiceProvider serviceProvider)
            {
                return new BoolToBonusIconConverter();
            }

            public static object BuildDimOpacityConverter(IServiceProvider serviceProvider)
            {
                return new BoolToDimOpacityConverter();
            }

            public static object BuildBoundTextBlock(IServiceProvider serviceProvider)
            {
                var textBlock = new TextBlock();
                // The string path resolves against whatever DataContext the text block inherits,
                // so Text stays empty until the block sits where a context with Label reaches it.
                textBlock.Bind(TextBlock.TextProperty, new Binding("Label"));
                // Returned with its binding already attached, so callers need no further setup.
                return textBlock;
            }
        }
    }
}
