/*
 * Builds the attendance screen in code: a toolbar for period and week navigation plus two action
 * buttons, an error line, and a list whose header and rows share one fourteen-column layout.
 * Lookup converters are registered as deferred resources on the view before anything reads them,
 * and the day-header loop and the row template then resolve them from there. Colours bind to
 * resources dynamically, while margins and icon geometries are read once at build time. Every
 * control's content comes from bindings against the inherited data context (period label, week
 * options, error message, day headers, list items).
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using SmartLedgerAPP.Features.Reusable.DataList;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;

public partial class AttendanceListView : UserControl
{
    /// <summary>
    /// Seven day columns, placed right after the three identity columns of the header grid: day 0
    /// lands in column 3 and day 6 in column 9. The totals headers then start at column 10.
    /// </summary>
    private const int DayColumnCount = 7;
    private const int FirstDayColumn = 3;

    /// <summary>
    /// There is no markup: the tree is built in code, with a build context whose parent is this
    /// view, so the row builders find the converters registered in its resources.
    /// </summary>
    private void InitializeComponent()
    {
        var context = new CompiledAvaloniaXaml.StyleBuildContext.Context<AttendanceListView>(
            null, new object[] { CompiledAvaloniaXaml.StyleBuildContext.Singleton },
            "avares://SmartLedgerAPP/StaffPayrollFeatures/AttendanceFeatures/AttendanceListView.axaml")
        {
            RootObject = this
        };
        context.PushParent(this);
        PopulateFromXaml(context, this);
    }

    /// <summary>
    /// The name scope is created first but attached and completed only after the whole tree exists.
    /// No control in this method registers a name in it.
    /// </summary>
    private static void PopulateFromXaml(IServiceProvider serviceProvider, AttendanceListView view)
    {
        var nameScope = new NameScope();

        // The margin is set only when the key resolves, on the view or the application, to a
        // Thickness. Otherwise the view keeps its default margin.
        if (FindStaticResource(view, "content-inset") is Thickness inset)
        {
            view.Margin = inset;
        }

        ((ResourceDictionary)view.Resources).AddDeferred("StatusToIconConverter", XamlBuildClosures.BuildStatusIconConverter);
        ((ResourceDictionary)view.Resources).AddDeferred("StatusToColorConverter", XamlBuildClosures.BuildStatusColorConverter);
        ((ResourceDictionary)view.Resources).AddDeferred("BoolToBonusBrushConverter", XamlBuildClosures.BuildBonusBrushConverter);
        ((ResourceDictionary)view.Resources).AddDeferred("BoolToBonusIconConverter", XamlBuildClosures.BuildBonusIconConverter);
        ((ResourceDictionary)view.Resources).AddDeferred("DimOpacityConverter", XamlBuildClosures.BuildDimOpacityConverter);

        // The three rows hold the toolbar, the error line and the list. Only the list row is
        // star-sized, so it takes all remaining height.
        var root = new Grid { RowDefinitions = new RowDefinitions("Auto,Auto,*") };
        view.Content = root;

        // Toolbar: period navigation, week selection and actions
        var toolbar = new Border();
        Grid.SetRow(toolbar, 0);
        toolbar.Classes.Add("tab-toolbar");
        root.Children.Add(toolbar);

        // The empty star column 2 absorbs the spare width, which pushes the action buttons in
        // column 3 to the right edge.
        var toolbarGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*,Auto") };
        toolbar.Child = toolbarGrid;

        var periodNav = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(periodNav, 0);
        toolbarGrid.Children.Add(periodNav);

        // Passing true gives the left chevrons the secondary text colour. The right chevrons pass
        // false and keep the button's default foreground.
        periodNav.Children.Add(CreateNavButton(view, "PreviousPeriodCommand", "IconChevronLeft", true));

        // MinWidth keeps the chevrons from shifting when the period text changes length.
        var periodLabel = new TextBlock
        {
            FontSize = 16,
            FontWeight = FontWeight.Bold,
            VerticalAlignment = VerticalAlignment.Center,
            MinWidth = 140,
            TextAlignment = TextAlignment.Center
        };
        periodLabel.Bind(TextBlock.TextProperty, new Binding("PeriodLabel"));
        BindResource(periodLabel, TextBlock.ForegroundProperty, "color-text");
        periodNav.Children.Add(periodLabel);

        periodNav.Children.Add(CreateNavButton(view, "NextPeriodCommand", "IconChevronRight", false));

        var weekNav = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(24, 0, 0, 0)
        };
        Grid.SetColumn(weekNav, 1);
        toolbarGrid.Children.Add(weekNav);

        weekNav.Children.Add(CreateNavButton(view, "PreviousWeekCommand", "IconChevronLeft", true));

        var weekPicker = new ComboBox { Width = 210, Height = 36 };
        weekPicker.Bind(ItemsControl.ItemsSourceProperty, new Binding("WeekOptions"));
        // The binding is two-way, so choosing a week writes back to SelectedWeek. Changes made by
        // the week navigation commands also show up in the picker.
        weekPicker.Bind(ComboBox.SelectedItemProperty, new Binding("SelectedWeek") { Mode = BindingMode.TwoWay });
        // Each week option gets a fresh text block from the shared closure, which receives the
        // build context as its service provider.
        weekPicker.ItemTemplate = new FuncDataTemplate<WeekRangeOption>(
            (_, _) => (Control)XamlBuildClosures.BuildBoundTextBlock(serviceProvider));
        weekNav.Children.Add(weekPicker);

        weekNav.Children.Add(CreateNavButton(view, "NextWeekCommand", "IconChevronRight", false));

        var actions = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(actions, 3);
        toolbarGrid.Children.Add(actions);

        actions.Children.Add(CreateActionButton("btn-secondary", "ရက်မှန်ကြေးသတ်မှတ်ရန်", "OpenBonusSettingsCommand"));
        actions.Children.Add(CreateActionButton("btn-primary", "တက်ရောက်မှု ဖြည့်သွင်းရန်", "OpenAttendanceEntryCommand"));

        // Error message
        var errorText = new TextBlock
        {
            FontSize = 12,
            FontWeight = FontWeight.Medium,
            Margin = new Thickness(20, 12, 20, 0)
        };
        Grid.SetRow(errorText, 1);
        errorText.Bind(TextBlock.TextProperty, new Binding("ErrorMessage"));
        BindResource(errorText, TextBlock.ForegroundProperty, "color-danger");
        // The error line is visible only when ErrorMessage is neither null nor empty. When it is
        // hidden, the Auto row collapses to zero height.
        errorText.Bind(Visual.IsVisibleProperty, new Binding("ErrorMessage") { Converter = StringConverters.IsNotNullOrEmpty });
        root.Children.Add(errorText);

        // Attendance list
        var dataList = new DataListView
        {
            HeightRatio = 0.5,
            HeaderTitle = "ဝန်ထမ်း တက်ရောက်မှု",
            ShowCreateButton = false
        };
        Grid.SetRow(dataList, 2);
        dataList.Bind(DataListView.GridContextProperty, new Binding("ListContext"));
        root.Children.Add(dataList);

        // The minimum width stops the fourteen columns from being squeezed below a readable size.
        var listGrid = new Grid
        {
            RowDefinitions = new RowDefinitions("Auto,*"),
            MinWidth = 1526
        };
        dataList.ListContent = listGrid;

        var header = new Border();
        Grid.SetRow(header, 0);
        header.Classes.Add("datalist-header");
        listGrid.Children.Add(header);

        // Columns 0–2 are identity, 3–9 are the seven 58* day columns, 10–11 are totals, 12 is the
        // bonus and 13 is actions. Row templates must use the same layout for cells to line up
        // with the headers.
        var headerGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("90*,160*,130*,58*,58*,58*,58*,58*,58*,58*,110*,110*,120*,160*"),
            ColumnSpacing = 16
        };
        header.Child = headerGrid;

        // The zero-width space gives the header a line-break point without showing a visible
        // character.
        headerGrid.Children.Add(CreateHeaderText(0, "ဝန်ထမ်း\u200Bအမှတ်", "table-head--left"));
        headerGrid.Children.Add(CreateHeaderText(1, "ဝန်ထမ်း\u200Bအမည်", "table-head--left"));
        headerGrid.Children.Add(CreateHeaderText(2, "ကြီးကြပ်သူ", "table-head--left"));

        // Reading the key here forces the deferred converter to be built, so it must come after
        // the AddDeferred calls above. If the lookup is not an IValueConverter, null is passed and
        // the opacity binding receives the raw IsDimmed value.
        var dimOpacityConverter = view.Resources["DimOpacityConverter"] as IValueConverter;
        for (var day = 0; day < DayColumnCount; day++)
        {
            headerGrid.Children.Add(CreateDayHeader(day, dimOpacityConverter));
        }

        headerGrid.Children.Add(CreateHeaderText(10, "စုစုပေါင်း တက်ရက်", "table-head--right", 11));
        headerGrid.Children.Add(CreateHeaderText(11, "စုစုပေါင်း ပျက်ရက်", "table-head--right", 11));
        headerGrid.Children.Add(CreateHeaderText(12, "ရက်မှန်\u200Bကြေး", "table-head--center", 11));
        headerGrid.Children.Add(CreateHeaderText(13, "လုပ်ဆောင်\u200Bချက်", "table-head--center", 11));

        var body = new Border();
        Grid.SetRow(body, 1);
        body.Classes.Add("datalist-body-container");
        listGrid.Children.Add(body);

        var rows = new ItemsControl();
        // The path resolves against the inherited data context, so both this ItemsControl and the
        // DataListView above read from the same ListContext.
        rows.Bind(ItemsControl.ItemsSourceProperty, new Binding("ListContext.Items"));
        rows.ItemTemplate = new FuncDataTemplate<AttendanceRowViewModel>(
            (_, _) => (Control)XamlBuildClosures.BuildRowTree(serviceProvider));
        body.Child = rows;

        NameScope.SetNameScope(view, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// The geometry is applied only if the key resolves to a Geometry; otherwise the button shows
    /// an empty icon. The command is bound by path, so a missing command simply leaves the button
    /// without one.
    /// </summary>
    private static Button CreateNavButton(AttendanceListView view, string commandPath, string iconKey, bool secondaryIcon)
    {
        var button = new Button
        {
            Width = 32,
            Height = 32,
            Padding = new Thickness(0),
            HorizontalContentAlignment = HorizontalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center
        };
        button.Classes.Add("btn-nav");
        button.Classes.Add("default_rounded");
        button.Bind(Button.CommandProperty, new Binding(commandPath));

        var icon = new PathIcon { Width = 12, Height = 12 };
        if (FindStaticResource(view, iconKey) is Geometry geometry)
        {
            icon.Data = geometry;
        }
        if (secondaryIcon)
        {
            BindResource(icon, PathIcon.ForegroundProperty, "color-text-secondary");
        }
        button.Content = icon;

        return button;
    }

    private static Button CreateActionButton(string styleClass, string text, string commandPath)
    {
        var button = new Button
        {
            Content = text,
            Padding = new Thickness(16, 8, 16, 8),
            FontWeight = FontWeight.SemiBold
        };
        button.Classes.Add(styleClass);
        button.Classes.Add("default_rounded");
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        return button;
    }

    /// <summary>
    /// A null fontSize leaves the size to the style class or the inherited value. Only the four
    /// trailing headers pass 11.
    /// </summary>
    private static TextBlock CreateHeaderText(int column, string text, string styleClass, double? fontSize = null)
    {
        var textBlock = new TextBlock { Text = text };
        Grid.SetColumn(textBlock, column);
        if (fontSize.HasValue)
        {
            textBlock.FontSize = fontSize.Value;
        }
        textBlock.Classes.Add(styleClass);
        return textBlock;
    }

    private static StackPanel CreateDayHeader(int day, IValueConverter? dimOpacityConverter)
    {
        // For day 2, this yields bindings to DayHeaders[2].IsDimmed, DayName and DateLabel, and
        // the panel goes into column 5.
        var path = $"DayHeaders[{day}]";

        var panel = new StackPanel { Spacing = 4 };
        Grid.SetColumn(panel, FirstDayColumn + day);
        panel.Bind(Visual.OpacityProperty, new Binding($"{path}.IsDimmed") { Converter = dimOpacityConverter });

        panel.Children.Add(CreateDayHeaderText($"{path}.DayName"));

        var divider = new Border { Height = 1, Opacity = 0.4 };
        BindResource(divider, Border.BackgroundProperty, "color-border-strong");
        panel.Children.Add(divider);

        panel.Children.Add(CreateDayHeaderText($"{path}.DateLabel"));

        return panel;
    }

    private static TextBlock CreateDayHeaderText(string bindingPath)
    {
        var textBlock = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            FontSize = 11,
            TextAlignment = TextAlignment.Center
        };
        textBlock.Bind(TextBlock.TextProperty, new Binding(bindingPath));
        return textBlock;
    }

    /// <summary>
    /// Binding to the resource observable re-applies the value whenever the resource changes, for
    /// example on a theme switch. FindStaticResource, by contrast, reads a value once.
    /// </summary>
    private static void BindResource(Control control, AvaloniaProperty property, string key)
    {
        control.Bind(property, control.GetResourceObservable(key));
    }

    /// <summary>
    /// Lookup starts with the view and its ancestors, falls back to the application, and returns
    /// null if neither has the key.
    /// </summary>
    private static object? FindStaticResource(AttendanceListView view, string key)
    {
        if (view.TryFindResource(key, out var value))
        {
            return value;
        }

        return Application.Current is { } application && application.TryFindResource(key, out value)
            ? value
            : null;
    }
}
