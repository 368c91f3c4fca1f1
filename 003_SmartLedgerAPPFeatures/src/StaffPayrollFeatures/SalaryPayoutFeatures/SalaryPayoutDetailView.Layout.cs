/*
 * Builds the salary payout detail window entirely in code: InitializeComponent sets the window's
 * size and behaviour, registers local styles, then stacks a header, a scrollable body and a button
 * footer in a three-row grid inside a DialogFrame. Every figure, label, chip and visibility flag
 * is bound by property path to the window's DataContext, which this code never sets, so the view
 * only shows data once a caller supplies an object with paths such as StaffName, NetPayable,
 * IsCalculated and CalculateCommand. Colours come from resource keys, through BindResource for
 * control properties and Dynamic for style setters, so they follow resource changes at run time.
 * The builder helpers attach the class names that the styles in AddStyles select on.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
using SmartLedgerAPP.Features.Reusable;
using SmartLedgerAPP.Helpers;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.SalaryPayoutFeatures;

public partial class SalaryPayoutDetailView : Window
{
    /// <summary>
    /// Creates the window and builds its whole control tree at once, with no markup file involved.
    /// </summary>
    public SalaryPayoutDetailView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// At MinWidth 810 the body's 24 px side margins and its fixed 340 + 20 px columns leave about
    /// 402 px for the breakdown card, not counting any padding around the root.
    /// </summary>
    private void InitializeComponent()
    {
        Title = "လစာ ထုတ်ပေးခြင်း အသေးစိတ်";
        Width = 910;
        Height = 660;
        MinWidth = 810;
        MinHeight = 560;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        CanResize = true;
        BindResource(this, BackgroundProperty, "color-surface-muted");

        AddStyles();

        var root = new Grid { RowDefinitions = new RowDefinitions("Auto,*,Auto") };
        root.Classes.Add("setup-form");
        root.Children.Add(BuildHeader());
        root.Children.Add(BuildBody());
        root.Children.Add(BuildFooter());

        Content = new DialogFrame { Content = root };
    }

    /// <summary>
    /// The styles are added to this window's own Styles collection, so they only reach controls
    /// inside this window. Each one is keyed on a class name that the builder methods below add to
    /// their controls.
    /// </summary>
    private void AddStyles()
    {
        Styles.Add(CreateStyle(x => x.OfType<Border>().Class("card"),
            new Setter(Border.PaddingProperty, new Thickness(18))));

        Styles.Add(CreateStyle(x => x.OfType<TextBlock>().Class("section-title"),
            new Setter(TextBlock.FontSizeProperty, 12d),
            new Setter(TextBlock.FontWeightProperty, FontWeight.SemiBold),
            new Setter(TextBlock.ForegroundProperty, Dynamic("color-text-secondary"))));

        Styles.Add(CreateStyle(x => x.OfType<TextBlock>().Class("line-label"),
            new Setter(TextBlock.FontSizeProperty, 13d),
            new Setter(TextBlock.ForegroundProperty, Dynamic("color-text-secondary")),
            new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)));

        Styles.Add(CreateStyle(x => x.OfType<TextBlock>().Class("progress"),
            new Setter(TextBlock.FontSizeProperty, 12d),
            new Setter(TextBlock.ForegroundProperty, Dynamic("color-text-secondary"))));

        // Added after the plain progress style and matches only when the incomplete class is also
        // present, so while IsAttendanceIncomplete is true its warning colour and semibold weight
        // win over the secondary colour.
        Styles.Add(CreateStyle(x => x.OfType<TextBlock>().Class("progress").Class("incomplete"),
            new Setter(TextBlock.ForegroundProperty, Dynamic("color-warning")),
            new Setter(TextBlock.FontWeightProperty, FontWeight.SemiBold)));

        // The -6 top margin cancels most of the 10 px spacing of the breakdown StackPanel, leaving
        // about 4 px, so each caption sits close under the amount row it explains.
        Styles.Add(CreateStyle(x => x.OfType<TextBlock>().Class("line-caption"),
            new Setter(TextBlock.FontSizeProperty, 11d),
            new Setter(TextBlock.ForegroundProperty, Dynamic("color-text-muted")),
            new Setter(Layoutable.MarginProperty, new Thickness(0, -6, 0, 0)),
            new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap)));

        Styles.Add(CreateStyle(x => x.OfType<TextBlock>().Class("amount"),
            new Setter(TextBlock.FontSizeProperty, 13d),
            new Setter(TextBlock.FontWeightProperty, FontWeight.Medium),
            new Setter(TextBlock.ForegroundProperty, Dynamic("color-text")),
            new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Right),
            new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)));

        // The plus and minus classes colour earnings green and deductions red. CreateSignedAmount
        // adds exactly one of them to each amount.
        Styles.Add(CreateStyle(x => x.OfType<TextBlock>().Class("amount").Class("plus"),
            new Setter(TextBlock.ForegroundProperty, Dynamic("color-success"))));

        Styles.Add(CreateStyle(x => x.OfType<TextBlock>().Class("amount").Class("minus"),
            new Setter(TextBlock.ForegroundProperty, Dynamic("color-danger"))));

        // Used only by the base salary amount while IsProrated is true, which greys it out because
        // the prorated row below it shows the figure actually paid.
        Styles.Add(CreateStyle(x => x.OfType<TextBlock>().Class("amount").Class("muted"),
            new Setter(TextBlock.ForegroundProperty, Dynamic("color-text-muted")),
            new Setter(TextBlock.FontWeightProperty, FontWeight.Normal)));

        // Registered after the plus and minus styles, so an amount carrying both zero and a sign
        // class takes this muted colour. For example, an AbsenceDeduction of 0 shows grey instead
        // of red.
        Styles.Add(CreateStyle(x => x.OfType<TextBlock>().Class("amount").Class("zero"),
            new Setter(TextBlock.ForegroundProperty, Dynamic("color-text-muted")),
            new Setter(TextBlock.FontWeightProperty, FontWeight.Normal)));

        // With a corner radius of 20 and the 40 px height set in CreateQuietButton, the quiet
        // buttons get fully rounded ends.
        Styles.Add(CreateStyle(x => x.OfType<Button>().Class("btn-quiet"),
            new Setter(TemplatedControl.BackgroundProperty, Dynamic("color-surface")),
            new Setter(TemplatedControl.BorderBrushProperty, Dynamic("color-border-strong")),
            new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1)),
            new Setter(TemplatedControl.ForegroundProperty, Dynamic("color-text")),
            new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(20)),
            new Setter(TemplatedControl.PaddingProperty, new Thickness(20, 8, 20, 8)),
            new Setter(TemplatedControl.FontWeightProperty, FontWeight.SemiBold),
            new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand))));

        // The hover colours are set on the template part named PART_ContentPresenter, which draws
        // the button's surface. Setting them on the Button itself would not reach what is drawn
        // while the pointer is over it.
        Styles.Add(CreateStyle(
            x => x.OfType<Button>().Class("btn-quiet").Class(":pointerover").Template()
                .OfType<ContentPresenter>().Name("PART_ContentPresenter"),
            new Setter(ContentPresenter.BackgroundProperty, Dynamic("color-surface-muted")),
            new Setter(ContentPresenter.BorderBrushProperty, Dynamic("color-border-strong")),
            new Setter(ContentPresenter.ForegroundProperty, Dynamic("color-text"))));
    }

    /// <summary>
    /// Builds row 0: the staff name and payroll month on the left, and the status chip on the
    /// right.
    /// </summary>
    private Control BuildHeader()
    {
        var header = new Border
        {
            Padding = new Thickness(24, 18, 24, 18),
            BorderThickness = new Thickness(0, 0, 0, 1)
        };
        Grid.SetRow(header, 0);
        BindResource(header, Border.BackgroundProperty, "color-surface");
        BindResource(header, Border.BorderBrushProperty, "color-border");

        // The star column takes whatever width the Auto chip column leaves, so a long name is cut
        // off by the ellipsis instead of pushing the chip out of view.
        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };

        var titles = new StackPanel { Spacing = 2 };
        Grid.SetColumn(titles, 0);

        var name = new TextBlock
        {
            FontSize = 17,
            FontWeight = FontWeight.Bold,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        // The binding has no explicit source, so it resolves StaffName against the inherited
        // DataContext.
        name.Bind(TextBlock.TextProperty, new Binding("StaffName"));
        BindResource(name, TextBlock.ForegroundProperty, "color-text");
        titles.Children.Add(name);

        var period = new TextBlock { FontSize = 12 };
        period.Bind(TextBlock.TextProperty, new Binding("PayrollMonthLabel"));
        BindResource(period, TextBlock.ForegroundProperty, "color-text-secondary");
        titles.Children.Add(period);

        grid.Children.Add(titles);

        // All three chips share one Panel cell and overlap. Only one should be visible at a time,
        // so this relies on IsNotCalculated, IsCalculated and IsPaid being mutually exclusive. If two
        // were true together, the chips would draw on top of each other.
        var chips = new Panel();
        Grid.SetColumn(chips, 1);
        // All three chips show the same StatusText. Only their colours and the boolean that
        // controls their visibility differ.
        chips.Children.Add(CreateStatusChip("color-surface-strong", "IsNotCalculated", "color-text-secondary"));
        chips.Children.Add(CreateStatusChip("color-accent-subtle", "IsCalculated", "color-accent-strong"));
        chips.Children.Add(CreateStatusChip("color-success-subtle", "IsPaid", "color-success"));
        grid.Children.Add(chips);

        header.Child = grid;
        return header;
    }

    /// <summary>
    /// Lays out row 1 with a fixed 340 px summary column and the breakdown card in the star column.
    /// Column 1 stays empty as a 20 px gap.
    /// </summary>
    private Control BuildBody()
    {
        var body = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("340,20,*"),
            Margin = new Thickness(24, 20, 24, 20)
        };
        Grid.SetRow(body, 1);

        body.Children.Add(BuildSummaryColumn());
        body.Children.Add(BuildBreakdownCard());

        return body;
    }

    /// <summary>
    /// Top alignment keeps the stacked cards at their natural height instead of stretching them to
    /// the height of the breakdown card beside them.
    /// </summary>
    private Control BuildSummaryColumn()
    {
        var column = new StackPanel { Spacing = 14, VerticalAlignment = VerticalAlignment.Top };
        Grid.SetColumn(column, 0);

        // Groups the net total, the error text and the no-salary notice, so they sit above the
        // attendance and advance cards.
        var overview = new StackPanel { Spacing = 14 };

        var totalCard = new Border
        {
            CornerRadius = new CornerRadius(12),
            Padding = new Thickness(18)
        };
        BindResource(totalCard, Border.BackgroundProperty, "color-accent-subtle");

        var totalPanel = new StackPanel { Spacing = 4 };

        var totalLabel = new TextBlock { Text = "စုစုပေါင်း ရရှိငွေ", FontSize = 12 };
        BindResource(totalLabel, TextBlock.ForegroundProperty, "color-text-secondary");
        totalPanel.Children.Add(totalLabel);

        var totalAmount = new TextBlock { FontSize = 26, FontWeight = FontWeight.Bold };
        // NetPayable appears twice, here and in the breakdown totals, with the same "{0:N0} MMK"
        // format. For example, 1250000 shows as "1,250,000 MMK" under a culture that groups by
        // thousands. Keep both formats in step.
        totalAmount.Bind(TextBlock.TextProperty, new Binding("NetPayable") { StringFormat = "{0:N0} MMK" });
        BindResource(totalAmount, TextBlock.ForegroundProperty, "color-text");
        totalPanel.Children.Add(totalAmount);

        var totalPeriod = new TextBlock { FontSize = 12 };
        // Appends a fixed word after the month label through the format, so the label's value
        // itself stays unchanged.
        totalPeriod.Bind(TextBlock.TextProperty, new Binding("PayrollMonthLabel") { StringFormat = "{0} လစာ" });
        BindResource(totalPeriod, TextBlock.ForegroundProperty, "color-text-secondary");
        totalPanel.Children.Add(totalPeriod);

        totalCard.Child = totalPanel;
        overview.Children.Add(totalCard);

        var error = new TextBlock
        {
            FontSize = 12,
            FontWeight = FontWeight.Medium,
            TextWrapping = TextWrapping.Wrap
        };
        error.Bind(TextBlock.TextProperty, new Binding("ErrorMessage"));
        BindResource(error, TextBlock.ForegroundProperty, "color-danger");
        // Visibility uses the same path as the text, so the error line is hidden while
        // ErrorMessage is null or empty.
        error.Bind(IsVisibleProperty, new Binding("ErrorMessage") { Converter = StringConverters.IsNotNullOrEmpty });
        overview.Children.Add(error);

        var noSalary = new Border
        {
            CornerRadius = new CornerRadius(10),
            Padding = new Thickness(12, 10, 12, 10)
        };
        BindResource(noSalary, Border.BackgroundProperty, "color-danger-subtle");
        // The "!" prefix negates the bound value, so the notice shows only while HasJobHistory is
        // false.
        noSalary.Bind(IsVisibleProperty, new Binding("!HasJobHistory"));
        var noSalaryText = new TextBlock
        {
            Text = "ဤဝန်ထမ်းအတွက် ယခုလ လစာ မသတ်မှတ်ရသေးပါ။ 'လစာ စီမံခြင်း' တွင် လစာ သတ်မှတ်ပြီးမှ တွက်ချက်ပါ။",
            FontSize = 12,
            TextWrapping = TextWrapping.Wrap
        };
        BindResource(noSalaryText, TextBlock.ForegroundProperty, "color-danger");
        noSalary.Child = noSalaryText;
        overview.Children.Add(noSalary);

        column.Children.Add(overview);
        column.Children.Add(BuildAttendanceCard());
        column.Children.Add(BuildAdvanceCard());

        return column;
    }

    /// <summary>
    /// Shows absence counts, whether the attendance bonus applies, progress text and a warning when
    /// attendance has not been filled in.
    /// </summary>
    private Control BuildAttendanceCard()
    {
        var card = new Border();
        card.Classes.Add("card");

        var panel = new StackPanel { Spacing = 12 };

        var titleRow = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
        var title = new TextBlock { Text = "တက်ရောက်မှု", VerticalAlignment = VerticalAlignment.Center };
        title.Classes.Add("section-title");
        Grid.SetColumn(title, 0);
        titleRow.Children.Add(title);

        // The bonus and no-bonus chips sit in the same grid cell and are bound to
        // AttendanceBonusApplied and its negation, so exactly one of them is visible.
        var bonusChip = CreateTextChip("color-success-subtle", "AttendanceBonusApplied", "✓ ရက်မှန်ကြေး ရရှိ", "color-success");
        Grid.SetColumn(bonusChip, 1);
        titleRow.Children.Add(bonusChip);

        var noBonusChip = CreateTextChip("color-surface-strong", "!AttendanceBonusApplied", "ရက်မှန်ကြေး မရရှိ", "color-text-secondary");
        Grid.SetColumn(noBonusChip, 1);
        titleRow.Children.Add(noBonusChip);

        panel.Children.Add(titleRow);

        // Two equal star columns split the card width evenly between the absent-days and
        // allowed-absent-days counts.
        var counts = new Grid { ColumnDefinitions = new ColumnDefinitions("*,*") };
        // The count values are bound with no StringFormat or converter, so they show whatever text
        // the bound values produce.
        var absent = CreateCountBlock("ပျက်ရက်", "TotalAbsentDays");
        Grid.SetColumn(absent, 0);
        counts.Children.Add(absent);
        var approved = CreateCountBlock("ခွင့်ပြု ပျက်ရက်", "AllowedAbsentDays");
        Grid.SetColumn(approved, 1);
        counts.Children.Add(approved);
        panel.Children.Add(counts);

        var progress = new TextBlock();
        progress.Classes.Add("progress");
        // BindClass adds the incomplete class while IsAttendanceIncomplete is true and removes it
        // when false, which switches on the warning style registered in AddStyles.
        progress.BindClass("incomplete", new Binding("IsAttendanceIncomplete"), null!);
        progress.Bind(TextBlock.TextProperty, new Binding("AttendanceProgressText"));
        // The progress line is hidden whenever AttendanceProgressText is null or empty.
        progress.Bind(IsVisibleProperty, new Binding("AttendanceProgressText") { Converter = StringConverters.IsNotNullOrEmpty });
        panel.Children.Add(progress);

        var missing = new Border
        {
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(10, 8, 10, 8)
        };
        BindResource(missing, Border.BackgroundProperty, "color-warning-subtle");
        BindResource(missing, Border.BorderBrushProperty, "color-warning-subtle");
        // Controlled by IsAttendanceNotFilled, a different property from the one that drives the
        // progress line, so this notice and the progress text are shown or hidden independently.
        missing.Bind(IsVisibleProperty, new Binding("IsAttendanceNotFilled"));
        var missingText = new TextBlock
        {
            Text = "ယခုလ တက်ရောက်မှု မှတ်တမ်း မဖြည့်ရသေးပါ။ ရက်မှန်ကြေး နှင့် ပျက်ရက်နှုတ်ငွေ ကို မတွက်ရသေးပါ။",
            FontSize = 12,
            TextWrapping = TextWrapping.Wrap
        };
        BindResource(missingText, TextBlock.ForegroundProperty, "color-warning");
        missing.Child = missingText;
        panel.Children.Add(missing);

        card.Child = panel;
        return card;
    }

    /// <summary>
    /// The local padding of 18,14 takes precedence over the card style's uniform 18, because a
    /// locally set value outranks a style setter.
    /// </summary>
    private Control BuildAdvanceCard()
    {
        var card = new Border { Padding = new Thickness(18, 14, 18, 14) };
        card.Classes.Add("card");

        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };

        var label = new TextBlock
        {
            Text = "ကြိုတင်ငွေ ကြွေးကျန် (စုစုပေါင်း)",
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center,
            TextWrapping = TextWrapping.Wrap
        };
        Grid.SetColumn(label, 0);
        BindResource(label, TextBlock.ForegroundProperty, "color-text-secondary");
        grid.Children.Add(label);

        var balance = new TextBlock
        {
            FontSize = 14,
            FontWeight = FontWeight.SemiBold,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(balance, 1);
        // Uses "{0:N0}" without the MMK suffix that the net payable figures carry.
        balance.Bind(TextBlock.TextProperty, new Binding("AdvanceOwed") { StringFormat = "{0:N0}" });
        BindResource(balance, TextBlock.ForegroundProperty, "color-warning");
        grid.Children.Add(balance);

        card.Child = grid;
        return card;
    }

    /// <summary>
    /// Row 0 scrolls the earning and deduction lines and row 1 holds the net total outside the
    /// ScrollViewer, so the total stays in view however long the list grows.
    /// </summary>
    private Control BuildBreakdownCard()
    {
        var card = new Border
        {
            Padding = new Thickness(22, 18, 22, 18),
            VerticalAlignment = VerticalAlignment.Stretch
        };
        card.Classes.Add("card");
        Grid.SetColumn(card, 2);

        var grid = new Grid { RowDefinitions = new RowDefinitions("*,Auto") };

        // Horizontal scrolling is disabled, so the content is measured to the card's width and
        // long labels and captions wrap instead of scrolling sideways.
        var scroll = new ScrollViewer
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled
        };
        scroll.Classes.Add("compact-scroll");
        Grid.SetRow(scroll, 0);

        // The 10 px right margin keeps the right-aligned amounts clear of the vertical scroll bar
        // when it appears.
        var lines = new StackPanel { Spacing = 10, Margin = new Thickness(0, 0, 10, 0) };

        lines.Children.Add(CreateSectionTitle("ရရှိငွေ"));

        var baseAmount = new TextBlock();
        baseAmount.Classes.Add("amount");
        // Muted while IsProrated is true. The row below then shows BaseSalary as the amount that
        // counts, and MonthlySalary stays visible for reference.
        baseAmount.BindClass("muted", new Binding("IsProrated"), null!);
        // The text comes from PayslipConverters.Earning instead of a StringFormat, unlike the
        // NetPayable figures.
        baseAmount.Bind(TextBlock.TextProperty, new Binding("MonthlySalary") { Converter = PayslipConverters.Earning });
        lines.Children.Add(CreateAmountRow(CreateLineLabel("အခြေခံလစာ"), baseAmount));

        var proratedLabel = new TextBlock { TextWrapping = TextWrapping.Wrap };
        proratedLabel.Classes.Add("line-label");
        proratedLabel.Bind(TextBlock.TextProperty, new Binding("ProratedLabel"));
        var proratedAmount = new TextBlock();
        proratedAmount.Classes.Add("amount");
        proratedAmount.Bind(TextBlock.TextProperty, new Binding("BaseSalary") { Converter = PayslipConverters.Earning });
        var proratedRow = CreateAmountRow(proratedLabel, proratedAmount);
        // Hidden when IsProrated is false, so a month that is not prorated shows only the full
        // MonthlySalary line at normal weight.
        proratedRow.Bind(IsVisibleProperty, new Binding("IsProrated"));
        lines.Children.Add(proratedRow);

        // Each caption binds to its own text property and disappears while that text is null or
        // empty, so only the lines that have an explanation show one.
        lines.Children.Add(CreateCaption("ProratedCaption"));

        lines.Children.Add(CreateAmountRow(CreateLineLabel("ရက်မှန်ကြေး"),
            CreateSignedAmount("AttendanceBonus", "plus", PayslipConverters.Earning)));
        lines.Children.Add(CreateCaption("AttendanceBonusCaption"));

        lines.Children.Add(CreateAmountRow(CreateLineLabel("အကျိုးခံစားခွင့်"),
            CreateSignedAmount("TotalBenefits", "plus", PayslipConverters.Earning)));
        lines.Children.Add(CreateCaption("BenefitsCaption"));

        // A 1 px Border serves as the line that separates the earnings section from the deductions
        // section.
        var divider = new Border { Height = 1, Margin = new Thickness(0, 4, 0, 4) };
        BindResource(divider, Border.BackgroundProperty, "color-surface-strong");
        lines.Children.Add(divider);

        lines.Children.Add(CreateSectionTitle("နှုတ်ငွေ"));

        lines.Children.Add(CreateAmountRow(CreateLineLabel("ပျက်ရက်နှုတ်ငွေ"),
            CreateSignedAmount("AbsenceDeduction", "minus", PayslipConverters.Deduction)));
        lines.Children.Add(CreateCaption("AbsenceDeductionCaption"));

        lines.Children.Add(CreateAmountRow(CreateLineLabel("ဖြတ်တောက်ခြင်း"),
            CreateSignedAmount("TotalDeductions", "minus", PayslipConverters.Deduction)));
        lines.Children.Add(CreateCaption("DeductionsCaption"));

        lines.Children.Add(CreateAmountRow(CreateLineLabel("ကြိုတင်ငွေ ပြန်ဆပ်ငွေ"),
            CreateSignedAmount("AdvanceDeduction", "minus", PayslipConverters.Deduction)));
        lines.Children.Add(CreateCaption("AdvanceDeductionCaption"));

        scroll.Content = lines;
        grid.Children.Add(scroll);

        // The 14 px top margin separates the fixed totals from the bottom of the scrolling list
        // above them.
        var totals = new StackPanel { Spacing = 10, Margin = new Thickness(0, 14, 0, 0) };
        Grid.SetRow(totals, 1);

        var rule = new Border { Height = 1 };
        BindResource(rule, Border.BackgroundProperty, "color-border");
        totals.Children.Add(rule);

        var netRow = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };

        var netLabel = new TextBlock
        {
            Text = "ရရှိမည့် လစာ",
            FontSize = 14,
            FontWeight = FontWeight.Bold,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(netLabel, 0);
        BindResource(netLabel, TextBlock.ForegroundProperty, "color-text");
        netRow.Children.Add(netLabel);

        var netAmount = new TextBlock
        {
            FontSize = 17,
            FontWeight = FontWeight.Bold,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(netAmount, 1);
        netAmount.Bind(TextBlock.TextProperty, new Binding("NetPayable") { StringFormat = "{0:N0} MMK" });
        BindResource(netAmount, TextBlock.ForegroundProperty, "color-text");
        netRow.Children.Add(netAmount);

        totals.Children.Add(netRow);
        grid.Children.Add(totals);

        card.Child = grid;
        return card;
    }

    /// <summary>
    /// Button visibility follows the payout state: Calculate shows while pending; Recalculate and
    /// Pay show once calculated; Close shows once paid. Enabled state comes separately from
    /// CanCalculate and CanPayOut, so a visible button can still be greyed out.
    /// </summary>
    private Control BuildFooter()
    {
        // Builds row 2, a right-aligned row of buttons with a top border that separates it from
        // the body.
        var footer = new Border
        {
            Padding = new Thickness(24, 14, 24, 14),
            BorderThickness = new Thickness(0, 1, 0, 0)
        };
        Grid.SetRow(footer, 2);
        BindResource(footer, Border.BackgroundProperty, "color-surface-strong");
        BindResource(footer, Border.BorderBrushProperty, "color-border");

        var buttons = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
            Spacing = 10
        };

        // Calculate and Recalculate run the same CalculateCommand and share CanCalculate. Only
        // their labels, styles and the state flag that shows them differ.
        var calculate = CreatePrimaryButton("တွက်ချက်မည်");
        calculate.Bind(Button.CommandProperty, new Binding("CalculateCommand"));
        calculate.Bind(IsEnabledProperty, new Binding("CanCalculate"));
        calculate.Bind(IsVisibleProperty, new Binding("IsNotCalculated"));
        buttons.Children.Add(calculate);

        var recalculate = CreateQuietButton("ပြန်တွက်မည်");
        recalculate.Bind(Button.CommandProperty, new Binding("CalculateCommand"));
        recalculate.Bind(IsEnabledProperty, new Binding("CanCalculate"));
        recalculate.Bind(IsVisibleProperty, new Binding("IsCalculated"));
        buttons.Children.Add(recalculate);

        // Pay and Recalculate are both shown by IsCalculated, so they appear together. Pay's
        // enabled state comes from CanPayOut.
        var pay = CreatePrimaryButton("ထုတ်ပေးမည်");
        pay.Bind(Button.CommandProperty, new Binding("PayOutCommand"));
        pay.Bind(IsEnabledProperty, new Binding("CanPayOut"));
        pay.Bind(IsVisibleProperty, new Binding("IsCalculated"));
        buttons.Children.Add(pay);

        var close = CreateQuietButton("ပိတ်မည်");
        // Close is wired through the Click event instead of a command binding and has no IsEnabled
        // binding, so whenever it is shown it can be clicked.
        close.Click += OnCloseClick;
        close.Bind(IsVisibleProperty, new Binding("IsPaid"));
        buttons.Children.Add(close);

        footer.Child = buttons;
        return footer;
    }

    /// <summary>
    /// Padding, weight and height are set as local values here, whereas the quiet button gets its
    /// padding and weight from the btn-quiet style.
    /// </summary>
    private static Button CreatePrimaryButton(string text)
    {
        var button = new Button
        {
            Content = text,
            Padding = new Thickness(20, 8, 20, 8),
            FontWeight = FontWeight.SemiBold,
            Height = 40,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center
        };
        button.Classes.Add("btn-primary");
        button.Classes.Add("default_rounded");
        return button;
    }

    /// <summary>
    /// Only height and content alignment are set locally, so the btn-quiet style can supply
    /// colours, border, radius and padding.
    /// </summary>
    private static Button CreateQuietButton(string text)
    {
        var button = new Button
        {
            Content = text,
            Height = 40,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center
        };
        button.Classes.Add("btn-quiet");
        return button;
    }

    /// <summary>
    /// visibilityPath may be any boolean path on the DataContext. The chip's text is always
    /// StatusText, so only the colours and the visibility flag distinguish one state from another.
    /// </summary>
    private static Border CreateStatusChip(string backgroundKey, string visibilityPath, string foregroundKey)
    {
        var chip = new Border();
        chip.Classes.Add("chip");
        BindResource(chip, Border.BackgroundProperty, backgroundKey);
        chip.Bind(IsVisibleProperty, new Binding(visibilityPath));

        var text = new TextBlock();
        text.Bind(TextBlock.TextProperty, new Binding("StatusText"));
        BindResource(text, TextBlock.ForegroundProperty, foregroundKey);
        chip.Child = text;
        return chip;
    }

    /// <summary>
    /// Unlike CreateStatusChip, the text is fixed. visibilityPath may start with "!" to show the
    /// chip when a flag is false, as the no-bonus chip does.
    /// </summary>
    private static Border CreateTextChip(string backgroundKey, string visibilityPath, string text, string foregroundKey)
    {
        var chip = new Border();
        chip.Classes.Add("chip");
        BindResource(chip, Border.BackgroundProperty, backgroundKey);
        chip.Bind(IsVisibleProperty, new Binding(visibilityPath));

        var label = new TextBlock { Text = text };
        BindResource(label, TextBlock.ForegroundProperty, foregroundKey);
        chip.Child = label;
        return chip;
    }

    /// <summary>
    /// Returns a small caption above a large value. The value is bound to valuePath with no
    /// formatting.
    /// </summary>
    private static StackPanel CreateCountBlock(string caption, string valuePath)
    {
        var panel = new StackPanel { Spacing = 2 };

        var label = new TextBlock { Text = caption, FontSize = 11 };
        BindResource(label, TextBlock.ForegroundProperty, "color-text-muted");
        panel.Children.Add(label);

        var value = new TextBlock { FontSize = 18, FontWeight = FontWeight.SemiBold };
        value.Bind(TextBlock.TextProperty, new Binding(valuePath));
        BindResource(value, TextBlock.ForegroundProperty, "color-text");
        panel.Children.Add(value);

        return panel;
    }

    private static TextBlock CreateSectionTitle(string text)
    {
        var title = new TextBlock { Text = text };
        title.Classes.Add("section-title");
        return title;
    }

    private static TextBlock CreateLineLabel(string text)
    {
        var label = new TextBlock { Text = text };
        label.Classes.Add("line-label");
        return label;
    }

    /// <summary>
    /// The same path is bound twice, once for the text and once through IsNotNullOrEmpty for
    /// visibility, so an empty caption takes up no line of its own.
    /// </summary>
    private static TextBlock CreateCaption(string path)
    {
        var caption = new TextBlock();
        caption.Classes.Add("line-caption");
        caption.Bind(TextBlock.TextProperty, new Binding(path));
        caption.Bind(IsVisibleProperty, new Binding(path) { Converter = StringConverters.IsNotNullOrEmpty });
        return caption;
    }

    /// <summary>
    /// Adds two fixed classes, amount and either plus or minus, and toggles a third, zero. Style
    /// order in AddStyles lets zero override the sign colour. For example, TotalBenefits of 0 shows
    /// muted instead of green.
    /// </summary>
    private static TextBlock CreateSignedAmount(string path, string signClass, IValueConverter converter)
    {
        var amount = new TextBlock();
        amount.Classes.Add("amount");
        amount.Classes.Add(signClass);
        amount.BindClass("zero", new Binding(path) { Converter = PayslipConverters.IsZero }, null!);
        amount.Bind(TextBlock.TextProperty, new Binding(path) { Converter = converter });
        return amount;
    }

    /// <summary>
    /// Sets the column on the controls passed in and adds them as children, so each label and
    /// amount must not already have a parent.
    /// </summary>
    private static Grid CreateAmountRow(TextBlock label, TextBlock amount)
    {
        var row = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
        Grid.SetColumn(label, 0);
        Grid.SetColumn(amount, 1);
        row.Children.Add(label);
        row.Children.Add(amount);
        return row;
    }

    /// <summary>
    /// The selector function is handed to the Style constructor, which builds the selector chain
    /// from it. The setters are added in the order given.
    /// </summary>
    private static Style CreateStyle(Func<Selector?, Selector> selector, params Setter[] setters)
    {
        var style = new Style(selector);
        foreach (var setter in setters)
        {
            style.Setters.Add(setter);
        }
        return style;
    }

    /// <summary>
    /// As a setter value, the extension resolves the key when the style is applied and updates when
    /// that resource changes, which is how the styles follow theme colours.
    /// </summary>
    private static DynamicResourceExtension Dynamic(string key) => new DynamicResourceExtension(key);

    /// <summary>
    /// GetResourceObservable emits the key's current value and then each new value, so a locally
    /// bound brush updates when resources change. Dynamic covers the same need inside style
    /// setters.
    /// </summary>
    private static void BindResource(StyledElement target, AvaloniaProperty property, string key)
    {
        target.Bind(property, target.GetResourceObservable(key));
    }
}
