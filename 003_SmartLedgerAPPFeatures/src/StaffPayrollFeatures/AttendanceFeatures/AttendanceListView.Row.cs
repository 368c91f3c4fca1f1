/*
 * Builds in code the visual tree for one row of the attendance list: a bordered row holding a
 * 14-column grid whose cells bind to the current item's properties. BuildRowTree places the staff
 * code, the name with its paid badge, the position, the totals, the bonus badge and a details
 * button. BuildDayCell places the seven day cells, each bound to one entry of Days. The caller's
 * service provider goes down to FindConverter, which resolves converters by resource key when the
 * row is built. BindResource ties brushes to resource keys, so they follow later resource changes.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;

public partial class AttendanceListView : UserControl
{
    private partial class XamlBuildClosures
    {
        /// <summary>
        /// The seven day columns must match the seven "58*" entries in the column definitions.
        /// Changing DayCount also means editing that string and moving the hard-coded columns 10 to
        /// 13.
        /// </summary>
        private const int DayCount = 7;
        /// <summary>
        /// The grid index of the first day column. Columns 0 to 2 hold the code, the name and the
        /// position.
        /// </summary>
        private const int FirstDayColumn = 3;

        /// <summary>
        /// Returns the root Border as object. The service provider is used only to resolve
        /// converter keys, both here and inside each day cell.
        /// </summary>
        public static object BuildRowTree(IServiceProvider serviceProvider)
        {
            var row = new Border();
            row.Classes.Add("datalist-row");

            var content = new StackPanel { Spacing = 8d };
            row.Child = content;

            // Star widths share the space in proportion: index 0 is the code, 1 the name, 2 the
            // position, 3 to 9 the days, 10 earned, 11 deduction, 12 bonus, 13 the button.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("90*,160*,130*,58*,58*,58*,58*,58*,58*,58*,110*,110*,120*,160*"),
                ColumnSpacing = 16d
            };
            content.Children.Add(grid);

            var codeText = new TextBlock { FontWeight = FontWeight.Bold };
            Grid.SetColumn(codeText, 0);
            codeText.Bind(TextBlock.TextProperty, new Binding("StaffCode"));
            codeText.Classes.Add("table-cell--left");
            BindResource(codeText, TextBlock.ForegroundProperty, "color-text");
            grid.Children.Add(codeText);

            var namePanel = new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Center,
                Spacing = 2d
            };
            Grid.SetColumn(namePanel, 1);
            grid.Children.Add(namePanel);

            var nameText = new TextBlock();
            nameText.Bind(TextBlock.TextProperty, new Binding("StaffName"));
            nameText.Classes.Add("table-cell--left");
            BindResource(nameText, TextBlock.ForegroundProperty, "color-text");
            namePanel.Children.Add(nameText);

            var paidBadge = new Border
            {
                CornerRadius = new CornerRadius(8d),
                Padding = new Thickness(6d, 1d, 6d, 1d),
                HorizontalAlignment = HorizontalAlignment.Left
            };
            BindResource(paidBadge, Border.BackgroundProperty, "color-success-subtle");
            // The badge appears only while IsPayrollPaid is true. Its label text is fixed, and
            // only the tooltip is bound.
            paidBadge.Bind(Visual.IsVisibleProperty, new Binding("IsPayrollPaid"));
            paidBadge.Bind(ToolTip.TipProperty, new Binding("PayrollPaidTooltip"));
            namePanel.Children.Add(paidBadge);

            var paidText = new TextBlock
            {
                Text = "လစာ ထုတ်ပေးပြီး",
                FontSize = 10d,
                FontWeight = FontWeight.SemiBold
            };
            BindResource(paidText, TextBlock.ForegroundProperty, "color-success");
            paidBadge.Child = paidText;

            var positionText = new TextBlock { FontSize = 13d };
            Grid.SetColumn(positionText, 2);
            positionText.Bind(TextBlock.TextProperty, new Binding("Position"));
            positionText.Classes.Add("table-cell--left");
            BindResource(positionText, TextBlock.ForegroundProperty, "color-text-secondary");
            grid.Children.Add(positionText);

            // Each cell sets its own column, so the loop order does not affect placement.
            for (int day = 0; day < DayCount; day++)
            {
                grid.Children.Add(BuildDayCell(day, serviceProvider));
            }

            var earnedText = new TextBlock { FontWeight = FontWeight.SemiBold };
            Grid.SetColumn(earnedText, 10);
            earnedText.Bind(TextBlock.TextProperty, new Binding("EarnedAmount"));
            BindResource(earnedText, TextBlock.ForegroundProperty, "color-success");
            earnedText.Classes.Add("table-cell--right");
            grid.Children.Add(earnedText);

            var deductionText = new TextBlock { FontWeight = FontWeight.SemiBold };
            Grid.SetColumn(deductionText, 11);
            deductionText.Bind(TextBlock.TextProperty, new Binding("DeductionAmount"));
            BindResource(deductionText, TextBlock.ForegroundProperty, "color-danger");
            deductionText.Classes.Add("table-cell--right");
            grid.Children.Add(deductionText);

            var bonusBadge = new Border
            {
                CornerRadius = new CornerRadius(12d),
                Width = 26d,
                Height = 26d,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            Grid.SetColumn(bonusBadge, 12);
            // The leading "!" negates IsBonusLost, so the converter receives true when the bonus
            // is kept.
            bonusBadge.Bind(Border.BackgroundProperty, new Binding("!IsBonusLost")
            {
                Converter = FindConverter("BoolToBonusBrushConverter", serviceProvider)
            });
            grid.Children.Add(bonusBadge);

            var bonusText = new TextBlock
            {
                FontWeight = FontWeight.Bold,
                FontSize = 14d,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            // Uses the same negated flag as the badge background, so the icon and the colour
            // always switch together.
            bonusText.Bind(TextBlock.TextProperty, new Binding("!IsBonusLost")
            {
                Converter = FindConverter("BoolToBonusIconConverter", serviceProvider)
            });
            BindResource(bonusText, TextBlock.ForegroundProperty, "color-text-on-accent");
            bonusBadge.Child = bonusText;

            var detailsButton = new Button
            {
                Content = "အသေးစိတ်ကြည့်ရှုမည်",
                Padding = new Thickness(8d, 4d, 8d, 4d),
                FontSize = 11d,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            Grid.SetColumn(detailsButton, 13);
            detailsButton.Classes.Add("btn-secondary");
            // The row's DataContext is the item itself, as the StaffCode and StaffName bindings
            // show. The command is therefore read from the DataContext of the nearest ItemsControl
            // ancestor.
            detailsButton.Bind(Button.CommandProperty, new Binding("DataContext.ViewDetailsCommand")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(ItemsControl)
                }
            });
            // A path-less Binding passes the row's own DataContext, the item, as the command
            // parameter.
            detailsButton.Bind(Button.CommandParameterProperty, new Binding());
            grid.Children.Add(detailsButton);

            return row;
        }

        private static Border BuildDayCell(int day, IServiceProvider serviceProvider)
        {
            // The index is baked into the path, for example day 2 gives "Days[2]" and then
            // "Days[2].Status".
            string dayPath = $"Days[{day}]";

            var cell = new Border
            {
                Width = 40d,
                Height = 32d
            };
            // Day 0 lands in column 3 and day 6 in column 9.
            Grid.SetColumn(cell, FirstDayColumn + day);
            // Opacity applies to the whole cell, so a dimmed day fades its icon as well.
            cell.Bind(Visual.OpacityProperty, new Binding($"{dayPath}.IsDimmed")
            {
                Converter = FindConverter("DimOpacityConverter", serviceProvider)
            });

            var statusText = new TextBlock
            {
                FontWeight = FontWeight.Bold,
                FontSize = 16d,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            // Hiding only the text keeps the empty 40×32 cell in place, so the columns stay
            // aligned.
            statusText.Bind(Visual.IsVisibleProperty, new Binding($"!{dayPath}.IsHidden"));
            // Status is bound twice, once here for the icon and once below for the colour, each
            // through its own converter.
            statusText.Bind(TextBlock.TextProperty, new Binding($"{dayPath}.Status")
            {
                Converter = FindConverter("StatusToIconConverter", serviceProvider)
            });
            statusText.Bind(TextBlock.ForegroundProperty, new Binding($"{dayPath}.Status")
            {
                Converter = FindConverter("StatusToColorConverter", serviceProvider)
            });
            cell.Child = statusText;

            return cell;
        }

        private static IValueConverter FindConverter(string key, IServiceProvider serviceProvider)
        {
            // The resource is looked up under the given key when the row is built. An object of
            // any other type fails the cast with InvalidCastException.
            return (IValueConverter)new StaticResourceExtension(key).ProvideValue(serviceProvider);
        }

        private static void BindResource(Control target, AvaloniaProperty property, string key)
        {
            // Unlike a one-time lookup, the observable pushes a new value whenever the resource
            // under this key changes.
            target.Bind(property, target.GetResourceObservable(key));
        }
    }
}
