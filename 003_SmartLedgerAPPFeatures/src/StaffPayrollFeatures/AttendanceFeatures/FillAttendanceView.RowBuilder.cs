/*
 * Builds, in code, the visual row for one staff member in the attendance list: a bold code column,
 * a name block with an optional join caption and a payroll-paid badge, and one clickable cell per
 * day. Every element is bound by path rather than given values, so the row shows whatever item
 * becomes its data context. BuildRowContent lays out the shared columns and asks CreateDayButton
 * for each day cell. Each day cell then uses StatusBinding to turn the day's VisualState into
 * colours and an icon, through converters fetched from resources via the passed service provider.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;

public partial class FillAttendanceView : Window
{
    // Builds the content of one employee row in the attendance list
    private partial class AttendanceRowBuilder
    {
        /// <summary>
        /// DayCount and FirstDayColumn must match the column string in BuildRowContent: 2 + 7 = 9
        /// columns, so dayIndex 6 lands in column 8, the last 60-wide column.
        /// </summary>
        private const int DayCount = 7;
        private const int FirstDayColumn = 2;

        /// <summary>
        /// No DataContext is set here, so all bindings resolve once the caller assigns an item to
        /// the returned Border. The service provider is only passed on to resolve the cell
        /// converters.
        /// </summary>
        public static object BuildRowContent(IServiceProvider serviceProvider)
        {
            var row = new Border();
            row.Classes.Add("datalist-row");

            // The first two widths hold the code and details; the seven 60s hold the day buttons,
            // so adding days means widening this string too.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("90,180,60,60,60,60,60,60,60"),
                ColumnSpacing = 16
            };
            row.Child = grid;

            var code = new TextBlock
            {
                FontWeight = FontWeight.Bold,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            Grid.SetColumn(code, 0);
            code.Bind(TextBlock.TextProperty, new Binding("StaffCode"));
            // A resource observable keeps the foreground in step when the "color-text" resource
            // changes, such as on a theme switch.
            code.Bind(TextBlock.ForegroundProperty, code.GetResourceObservable("color-text"));
            grid.Children.Add(code);

            var details = new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Center,
                Spacing = 1
            };
            Grid.SetColumn(details, 1);
            grid.Children.Add(details);

            var name = new TextBlock();
            name.Bind(TextBlock.TextProperty, new Binding("StaffName"));
            name.Bind(TextBlock.ForegroundProperty, name.GetResourceObservable("color-text"));
            details.Children.Add(name);

            var position = new TextBlock { FontSize = 11 };
            position.Bind(TextBlock.TextProperty, new Binding("JoinCaption"));
            position.Bind(TextBlock.ForegroundProperty, position.GetResourceObservable("color-accent"));
            // The subtitle is hidden when JoinCaption is null or empty, so rows without one don't
            // keep a blank line.
            position.Bind(Visual.IsVisibleProperty, new Binding("JoinCaption")
            {
                Converter = StringConverters.IsNotNullOrEmpty
            });
            details.Children.Add(position);

            var paidBadge = new Border
            {
                CornerRadius = new CornerRadius(8),
                Padding = new Thickness(6, 1),
                HorizontalAlignment = HorizontalAlignment.Left
            };
            paidBadge.Bind(Border.BackgroundProperty, paidBadge.GetResourceObservable("color-success-subtle"));
            // The badge shows only while IsPayrollPaid is true; its text is fixed.
            paidBadge.Bind(Visual.IsVisibleProperty, new Binding("IsPayrollPaid"));
            paidBadge.Bind(ToolTip.TipProperty, new Binding("PaidTooltip"));
            details.Children.Add(paidBadge);

            var paidText = new TextBlock
            {
                Text = "လစာ ထုတ်ပေးပြီး",
                FontSize = 10,
                FontWeight = FontWeight.SemiBold
            };
            paidText.Bind(TextBlock.ForegroundProperty, paidText.GetResourceObservable("color-success"));
            paidBadge.Child = paidText;

            // Buttons are added after the details panel, and each places itself in its column, so
            // the order of children does not affect the layout.
            for (var dayIndex = 0; dayIndex < DayCount; dayIndex++)
            {
                grid.Children.Add(CreateDayButton(serviceProvider, dayIndex));
            }

            return row;
        }

        private static Button CreateDayButton(IServiceProvider serviceProvider, int dayIndex)
        {
            // All bindings below share this path, so dayIndex 3 reads every value from Days[3] of
            // the row item.
            var dayPath = $"Days[{dayIndex}]";

            var button = new Button
            {
                Width = 44,
                Height = 34,
                Padding = new Thickness(0),
                CornerRadius = new CornerRadius(6),
                BorderThickness = new Thickness(2),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(button, FirstDayColumn + dayIndex);

            button.Bind(Button.CommandProperty, new Binding("ToggleCellCommand"));
            // The command receives the whole day entry, so ToggleCellCommand on the row item knows
            // which cell was clicked.
            button.Bind(Button.CommandParameterProperty, new Binding(dayPath));
            // The leading "!" negates IsLocked, so a locked day disables the button and its
            // command cannot run.
            button.Bind(InputElement.IsEnabledProperty, new Binding($"!{dayPath}.IsLocked"));
            // The "before-join" style class is on exactly while IsBeforeJoin is true, letting
            // styles mark days before the staff member joined.
            button.BindClass("before-join", new Binding($"{dayPath}.IsBeforeJoin"), null!);
            // The tooltip explains why a cell is locked; with no LockReason, no tip is shown.
            button.Bind(ToolTip.TipProperty, new Binding($"{dayPath}.LockReason"));
            button.Bind(TemplatedControl.BackgroundProperty, StatusBinding(serviceProvider, dayPath, "CellBackgroundConverter"));
            button.Bind(TemplatedControl.BorderBrushProperty, StatusBinding(serviceProvider, dayPath, "CellBorderConverter"));

            // The icon text and its colour come from the same VisualState, so they change together
            // with the button background and border.
            var icon = new TextBlock();
            icon.Bind(TextBlock.TextProperty, StatusBinding(serviceProvider, dayPath, "CellIconConverter"));
            icon.Bind(TextBlock.ForegroundProperty, StatusBinding(serviceProvider, dayPath, "CellForegroundConverter"));
            icon.FontWeight = FontWeight.Bold;
            icon.FontSize = 16;
            button.Content = icon;

            return button;
        }

        /// <summary>
        /// The four cell visuals all bind to VisualState and differ only in the converter looked up by
        /// resource key.
        /// </summary>
        private static Binding StatusBinding(IServiceProvider serviceProvider, string dayPath, string converterKey) =>
            new($"{dayPath}.VisualState")
            {
                Converter = (IValueConverter?)new StaticResourceExtension(converterKey).ProvideValue(serviceProvider)
            };
    }
}
