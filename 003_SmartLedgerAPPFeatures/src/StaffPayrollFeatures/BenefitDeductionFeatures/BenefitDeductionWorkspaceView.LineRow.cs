/*
 * Builds in code one row of the benefit and deduction line list: a Border styled as a data-list
 * row, holding a five-column grid of single-line text cells bound by name to whatever line object
 * becomes the row's DataContext. Pressing the row runs the window view model's line-selection
 * command with that line as parameter. The type cell takes its text from TypeDisplay and its
 * colour from the raw Type through a shared converter.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Xaml.Interactions.Core;
using Avalonia.Xaml.Interactivity;
using SmartLedgerAPP.Features.Reusable.DataList;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.BenefitDeductionFeatures;

public partial class BenefitDeductionWorkspaceView : Window
{
    /// <summary>
    /// Each call returns a new, independent control tree, so one row per displayed line.
    /// </summary>
    private static Control BuildView()
    {
        var row = new Border();
        row.Classes.Add("datalist-row");

        var selectAction = new InvokeCommandAction();
        // The command lives on the window's DataContext, not on the line, so it is taken from the
        // window the row is shown in; before the row is attached a press has no command to run. (The
        // action is no visual, so an ancestor binding on it finds no tree to climb.)
        row.AttachedToVisualTree += (_, _) =>
            selectAction.Command = (TopLevel.GetTopLevel(row)?.DataContext as BenefitDeductionWorkspaceViewModel)?.SelectLineCommand;
        // The row's own line is the command parameter.
        selectAction.Bind(InvokeCommandAction.CommandParameterProperty, Avalonia.AvaloniaObjectExtensions.GetObservable(row, Avalonia.StyledElement.DataContextProperty));

        // The event is matched by name, so selection fires on pointer press rather than release,
        // and a misspelt name would leave the row unselectable.
        var pressedTrigger = new EventTriggerBehavior { EventName = "PointerPressed" };
        pressedTrigger.Actions.Add(selectAction);
        Interaction.GetBehaviors(row).Add(pressedTrigger);

        // Three fixed widths plus two star columns: in a 900-wide grid, 4 gaps of 16 take 64 and
        // the fixed columns 390, leaving 446 split 1:1.3, about 194 for the item name and 252 for
        // the remark.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("150,*,130,110,1.3*"),
            ColumnSpacing = 16
        };
        row.Child = grid;

        var typeText = new TextBlock
        {
            FontSize = 12,
            FontWeight = FontWeight.SemiBold,
            TextWrapping = TextWrapping.NoWrap,
            MaxLines = 1,
            TextTrimming = TextTrimming.None
        };
        Grid.SetColumn(typeText, 0);
        typeText.Bind(TextBlock.TextProperty, new Binding("TypeDisplay"));
        typeText.Bind(TextBlock.ForegroundProperty, new Binding("Type")
        {
            Converter = BenefitDeductionTypeToColorConverter.Instance
        });
        // The short fixed-width cells switch off both CellEllipsis and CellToolTip; the item name
        // and remark cells only switch off CellEllipsis and rely on their own CharacterEllipsis
        // trimming.
        CellEllipsis.SetIsEnabled(typeText, false);
        CellToolTip.SetIsEnabled(typeText, false);
        grid.Children.Add(typeText);

        var itemNameText = new TextBlock
        {
            FontSize = 12,
            TextWrapping = TextWrapping.NoWrap,
            MaxLines = 1,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        Grid.SetColumn(itemNameText, 1);
        itemNameText.Bind(TextBlock.TextProperty, new Binding("ItemName"));
        CellEllipsis.SetIsEnabled(itemNameText, false);
        grid.Children.Add(itemNameText);

        var amountText = new TextBlock
        {
            FontSize = 12,
            FontWeight = FontWeight.SemiBold,
            TextWrapping = TextWrapping.NoWrap,
            MaxLines = 1,
            TextTrimming = TextTrimming.None
        };
        Grid.SetColumn(amountText, 2);
        amountText.Bind(TextBlock.TextProperty, new Binding("Amount"));
        CellEllipsis.SetIsEnabled(amountText, false);
        CellToolTip.SetIsEnabled(amountText, false);
        // The amount is right-aligned through a style class, while the date cell below is centred
        // directly.
        amountText.Classes.Add("table-cell--right");
        grid.Children.Add(amountText);

        var dateText = new TextBlock
        {
            FontSize = 12,
            TextWrapping = TextWrapping.NoWrap,
            MaxLines = 1,
            TextTrimming = TextTrimming.None,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        Grid.SetColumn(dateText, 3);
        dateText.Bind(TextBlock.TextProperty, new Binding("DateDisplay"));
        CellEllipsis.SetIsEnabled(dateText, false);
        CellToolTip.SetIsEnabled(dateText, false);
        grid.Children.Add(dateText);

        var remarkText = new TextBlock
        {
            FontSize = 12,
            TextWrapping = TextWrapping.NoWrap,
            MaxLines = 1,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        Grid.SetColumn(remarkText, 4);
        // TargetNullValue shows "-" for a null Remark, and FallbackValue shows "-" when the path
        // cannot be resolved; an empty string still shows as blank.
        remarkText.Bind(TextBlock.TextProperty, new Binding("Remark")
        {
            TargetNullValue = "-",
            FallbackValue = "-"
        });
        CellEllipsis.SetIsEnabled(remarkText, false);
        grid.Children.Add(remarkText);

        return row;
    }
}
