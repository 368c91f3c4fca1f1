/*
 * Drives one staff member's row on a monthly salary payout screen, for a fixed staff id, year and
 * month. A list response first fills the headline amounts through ApplySummary.
 * EnsureDetailLoadedAsync then fetches the full breakdown once and passes it to ApplyDetail, which
 * also fills the proration and attendance fields and refreshes the computed captions. The
 * calculate and pay-out commands may ask the user to confirm through the dialog service. They then
 * send the request through RunActionAsync, which applies the returned detail in the same way. Both
 * paths mark the row as hydrated, and the server's allow flags combine with the local busy flag to
 * enable each action.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Features.StaffPayrollFeatures.SalaryPayoutFeatures;
using SmartLedgerAPP.Services;
using Shared;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.SalaryPayoutFeatures;

public partial class SalaryPayoutRowViewModel : ObservableObject
{
    /// <summary>
    /// Shown by CalculateAsync only when the row is already calculated; the message is filled by
    /// string.Format with the staff name as {0} and the payroll month label as {1}.
    /// </summary>
    private const string RecalculateDialogTitle = "ထပ်မံတွက်ချက်မည်လား";
    private const string RecalculateConfirmButtonText = "တွက်ချက်မည်";
    private const string RecalculateDialogMessage =
        "{0} ၏ {1} လစာကို တွက်ချက်ပြီးဖြစ်ပါသည်။ " +
        "ထပ်မံတွက်ချက်ပါက ယခင်တွက်ချက်ထားသည့် အချက်အလက်များကို အစားထိုးမည်ဖြစ်သည်။ " +
        "ဆက်လက် ဆောင်ရွက်ပါမည်လား။";

    private readonly ApiService _apiService;
    private readonly IDialogService _dialogService;

    public int StaffId { get; }
    public string StaffCode { get; }
    public string StaffName { get; }
    public string Position { get; }

    public int Year { get; }
    public int Month { get; }

    /// <summary>
    /// The status is compared as an exact string, so only the values PAID and CALCULATED are
    /// recognised.
    /// </summary>
    public bool IsPaid => PaymentStatus == "PAID";
    public bool IsCalculated => PaymentStatus == "CALCULATED";
    /// <summary>
    /// True for any other status, including the empty string the row starts with before a summary
    /// or detail arrives.
    /// </summary>
    public bool IsNotCalculated => !IsPaid && !IsCalculated;

    /// <summary>
    /// The paid date is appended only when PaidDate has a value; ApplySummary does not set it, so a
    /// paid row shows the date only once the detail has been applied.
    /// </summary>
    public string StatusText => PaymentStatus switch
    {
        "PAID" => PaidDate is { } d ? $"ထုတ်ပေးပြီး · {d:dd-MM-yyyy}" : "ထုတ်ပေးပြီး",
        "CALCULATED" => "တွက်ချက်ပြီး",
        _ => "မတွက်ရသေး",
    };

    /// <summary>
    /// Blank parts are dropped before joining, so a missing staff code gives "Name  ·  Position"
    /// with no empty separator.
    /// </summary>
    public string StaffHeader =>
        string.Join("  ·  ", new[] { StaffName, StaffCode, Position }
            .Where(x => !string.IsNullOrWhiteSpace(x)));

    [ObservableProperty] private string _payrollMonthLabel = string.Empty;

    /// <summary>"dd-MM-yyyy မှ ဝင်ရောက် (X/N ရက်)" — "" when no prorated day count is known.</summary>
    public string ProratedLabel
    {
        get
        {
            // The label needs both a known remaining-day count and a positive month length;
            // without them it is empty.
            if (ProratedRemainingDays is not { } remaining || CalendarDaysInMonth <= 0)
                return string.Empty;
            // Counts back from the month's end, so the start is the first of the remaining days.
            // For example, 30 days with 12 remaining gives day 19, and the label reads 19th of the
            // month with 12/30. The remaining count must lie between 1 and the month length for
            // DateOnly to accept the day.
            var firstDay = CalendarDaysInMonth - remaining + 1;
            return $"{new DateOnly(Year, Month, firstDay):dd-MM-yyyy} မှ ဝင်ရောက် ({remaining}/{CalendarDaysInMonth} ရက်)";
        }
    }

    /// <summary>
    /// Only rows with job history count as unfilled, and only when no attendance day has been
    /// marked at all.
    /// </summary>
    public bool IsAttendanceNotFilled => HasJobHistory && MarkedAttendanceDays == 0;

    /// <summary>
    /// Empty when the expected day count is zero, so rows without that figure show no progress
    /// text.
    /// </summary>
    public string AttendanceProgressText =>
        ExpectedAttendanceDays > 0
            ? $"ဖြည့်ပြီး {MarkedAttendanceDays}/{ExpectedAttendanceDays} ရက်"
            : string.Empty;

    /// <summary>
    /// Either gap counts: dates already past but left unmarked, or days of the month still to come.
    /// </summary>
    public bool IsAttendanceIncomplete =>
        HasJobHistory && (MissingAttendanceDates.Count > 0 || RemainingAttendanceDays > 0);

    private const string IncompleteAttendanceDialogTitle = "တက်ရောက်မှု မပြည့်စုံသေးပါ";
    private const string IncompleteAttendanceConfirmButtonText = "ဆက်လက် ထုတ်ပေးမည်";
    /// <summary>
    /// Caps the day numbers listed in the pay-out warning. For 13 missing dates, the first 10 day
    /// numbers are listed followed by ", …", while the count in brackets still shows 13.
    /// </summary>
    private const int MaxListedMissingDays = 10;

    /// <summary>
    /// Builds the confirmation text that PayOutAsync shows when attendance is incomplete. It adds a
    /// line for each kind of gap that applies, then a blank line, then the closing notice and
    /// question.
    /// </summary>
    private string BuildIncompleteAttendanceMessage()
    {
        var lines = new List<string>
        {
            $"{StaffName} ၏ {PayrollMonthLabel} တက်ရောက်မှု မပြည့်စုံသေးပါ -",
        };

        if (MissingAttendanceDates.Count > 0)
        {
            // Only the day of the month is printed for each date, so the list reads like "3, 7,
            // 12".
            var days = string.Join(", ", MissingAttendanceDates.Take(MaxListedMissingDays).Select(d => d.Day));
            var suffix = MissingAttendanceDates.Count > MaxListedMissingDays ? ", …" : string.Empty;
            lines.Add($"• မဖြည့်ရသေးသော ရက် ({MissingAttendanceDates.Count}) - {days}{suffix}");
        }

        if (RemainingAttendanceDays > 0)
            lines.Add($"• လကုန်ရန် {RemainingAttendanceDays} ရက် ကျန်သေးသည်");

        lines.Add(string.Empty);
        lines.Add(
            "ထုတ်ပေးပြီးနောက် ဤလအတွက် ပြန်တွက်၍ မရတော့ပါ။ " +
            "မဖြည့်ရသေးသော ရက်များ၏ ပျက်ရက်ကို ထည့်တွက်မည် မဟုတ်ပါ။ " +
            "(နောက်မှ ထည့်သော အကျိုးခံစားခွင့်/ဖြတ်တောက်မှုများမူ နောက်လ လစာသို့ ရွှေ့တွက်ပါမည်။)");
        lines.Add("ဆက်လက် ထုတ်ပေးမည်လား။");

        // The lines are joined with a newline so the dialog shows each bullet on its own line.
        return string.Join("\n", lines);
    }
    /// <summary>
    /// Changing the status re-raises all three status flags and StatusText, because those are
    /// computed from it and have no backing field of their own.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsPaid))]
    [NotifyPropertyChangedFor(nameof(IsCalculated))]
    [NotifyPropertyChangedFor(nameof(IsNotCalculated))]
    [NotifyPropertyChangedFor(nameof(StatusText))]
    private string _paymentStatus = string.Empty;
    [ObservableProperty] private decimal _totalBenefits;
    [ObservableProperty] private decimal _totalDeductions;
    [ObservableProperty] private decimal _advanceDeduction;
    [ObservableProperty] private decimal _netPayable;
    [ObservableProperty] private decimal _baseSalary;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsAttendanceNotFilled))] private bool _hasJobHistory;
    /// <summary>
    /// Set only after a detail response has been applied; EnsureDetailLoadedAsync skips the network
    /// call while it is true.
    /// </summary>
    [ObservableProperty] private bool _isHydrated;

    // ── Proration / attendance detail ──
    [ObservableProperty] private decimal _rawBaseSalary;
    [ObservableProperty] private decimal _monthlySalary;
    [ObservableProperty] private bool _isProrated;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(ProratedLabel))] private int? _proratedRemainingDays;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(ProratedLabel))] private int _calendarDaysInMonth;
    [ObservableProperty] private int _totalAbsentDays;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsAttendanceNotFilled))] private int _markedAttendanceDays;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(AttendanceProgressText))] private int _expectedAttendanceDays;
    /// <summary>
    /// Starts as an empty list so Count can be read before any detail has been loaded.
    /// </summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsAttendanceIncomplete))] private List<DateOnly> _missingAttendanceDates = new();
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsAttendanceIncomplete))] private int _remainingAttendanceDays;
    [ObservableProperty] private decimal _carriedBenefits;
    [ObservableProperty] private decimal _carriedDeductions;
    [ObservableProperty] private int _allowedAbsentDays;
    [ObservableProperty] private bool _attendanceBonusApplied;
    [ObservableProperty] private decimal _attendanceBonus;
    [ObservableProperty] private decimal _absenceDeduction;
    [ObservableProperty] private decimal _advanceOwed;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(StatusText))] private DateTime? _paidDate;
    /// <summary>
    /// The server's permission flags and IsBusy all notify CanCalculate and CanPayOut, so command
    /// availability updates whichever one changes.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanCalculate))]
    [NotifyPropertyChangedFor(nameof(CanPayOut))]
    private bool _calculateAllowed;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanCalculate))]
    [NotifyPropertyChangedFor(nameof(CanPayOut))]
    private bool _payOutAllowed;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanCalculate))]
    [NotifyPropertyChangedFor(nameof(CanPayOut))]
    private bool _isBusy;
    [ObservableProperty] private bool _isLoadingDetail;
    [ObservableProperty] private string _errorMessage = string.Empty;

    /// <summary>
    /// An action is offered only if the server allows it and no request from this row is in flight.
    /// </summary>
    public bool CanCalculate => CalculateAllowed && !IsBusy;
    public bool CanPayOut => PayOutAllowed && !IsBusy;

    /// <summary>
    /// Only identity and period are stored here; the amounts stay at their defaults until
    /// ApplySummary or ApplyDetail runs.
    /// </summary>
    public SalaryPayoutRowViewModel(
        ApiService apiService,
        IDialogService dialogService,
        int staffId,
        string staffCode,
        string staffName,
        string position,
        int year,
        int month)
    {
        _apiService = apiService;
        _dialogService = dialogService;
        StaffId = staffId;
        StaffCode = staffCode;
        StaffName = staffName;
        Position = position;
        Year = year;
        Month = month;
    }

    /// <summary>Populates the headline numbers from a list row (no second round-trip).</summary>
    public void ApplySummary(SalaryPayoutListRowResponseModel data)
    {
        // Formats the month name with the current culture's "MMMM yyyy" pattern.
        PayrollMonthLabel = $"{data.PayrollMonth:MMMM yyyy}";
        TotalBenefits = data.TotalBenefits;
        TotalDeductions = data.TotalDeductions;
        AdvanceDeduction = data.AdvanceDeduction;
        AdvanceOwed = data.AdvanceOwed;
        NetPayable = data.NetPayable;
        BaseSalary = data.BaseSalary;
        MonthlySalary = data.MonthlySalary;
        HasJobHistory = data.HasJobHistory;
        PaymentStatus = data.PaymentStatus;
        CalculateAllowed = data.CanCalculate;
        // IsHydrated is left unchanged, so a later EnsureDetailLoadedAsync still fetches the full
        // breakdown.
        PayOutAllowed = data.CanPayOut;
    }

    public async Task EnsureDetailLoadedAsync()
    {
        // Once the detail is applied, later calls return at once; after a failure IsHydrated stays
        // false, so the next call tries again.
        if (IsHydrated) return;
        try
        {
            IsLoadingDetail = true;
            ErrorMessage = string.Empty;
            var result = await _apiService.SalaryPayoutGetDetail(new SalaryPayoutStaffRequestModel
            {
                StaffId = StaffId,
                Year = Year,
                Month = Month,
            });
            // A null result, an unsuccessful result or a missing payload all count as failure and
            // leave the current values in place.
            if (result is not null && result.IsSuccess && result.Data is not null)
            {
                ApplyDetail(result.Data);
                IsHydrated = true;
            }
            else
            {
                // Shows the server's message when there is one, otherwise a fixed fallback text.
                ErrorMessage = result?.Message ?? "အသေးစိတ် ရယူ၍မရပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
        finally
        {
            // Cleared in finally, so the loading indicator ends even when the call throws.
            IsLoadingDetail = false;
        }
    }

    [RelayCommand]
    private async Task CalculateAsync()
    {
        // Asks for confirmation only on recalculation; a row that is not yet calculated goes
        // straight to the request.
        if (PaymentStatus == "CALCULATED")
        {
            var confirmed = await _dialogService.ConfirmDialogAsync(
                RecalculateDialogTitle,
                string.Format(RecalculateDialogMessage, StaffName, PayrollMonthLabel),
                RecalculateConfirmButtonText);
            if (!confirmed) return;
        }

        await RunActionAsync(() => _apiService.SalaryPayoutCalculate(new SalaryPayoutStaffRequestModel
        {
            StaffId = StaffId,
            Year = Year,
            Month = Month,
        }));
    }

    [RelayCommand]
    private async Task PayOutAsync()
    {
        // The attendance completeness numbers come from the detail call, so hydrate before the guard.
        await EnsureDetailLoadedAsync();
        // If loading failed, ErrorMessage already holds the reason and the pay-out is abandoned.
        // Without this check, the attendance guard would read default values.
        if (!IsHydrated) return;

        // The user can still go ahead with incomplete attendance after confirming; declining stops
        // before any request is sent.
        if (IsAttendanceIncomplete)
        {
            var confirmed = await _dialogService.ConfirmDialogAsync(
                IncompleteAttendanceDialogTitle,
                BuildIncompleteAttendanceMessage(),
                IncompleteAttendanceConfirmButtonText);
            if (!confirmed) return;
        }

        await RunActionAsync(() => _apiService.SalaryPayoutPayOut(new SalaryPayoutStaffRequestModel
        {
            StaffId = StaffId,
            Year = Year,
            Month = Month,
        }));
    }

    /// <summary>"X × k/N ရက်" — "" when not prorated.</summary>
    public string ProratedCaption
        => IsProrated && ProratedRemainingDays is { } remaining && CalendarDaysInMonth > 0
            ? $"{RawBaseSalary:N0} × {remaining}/{CalendarDaysInMonth} ရက်" : string.Empty;

    /// <summary>"X / N × (ပျက်−ခွင့်ပြု) ရက် (ခွင့်ပြု ...)", "" when no deduction.</summary>
    public string AbsenceDeductionCaption
        => AbsenceDeduction > 0 && CalendarDaysInMonth > 0
            ? $"{RawBaseSalary:N0} / {CalendarDaysInMonth} × {TotalAbsentDays - AllowedAbsentDays} ရက် (ခွင့်ပြု {AllowedAbsentDays} ရက် ကျော်)"
            : string.Empty;

    /// <summary>"ပျက်ရက် ... · ခွင့်ပြု ...အတွင်း", "" when no bonus.</summary>
    public string AttendanceBonusCaption
        => AttendanceBonus > 0
            ? $"ပျက်ရက် {TotalAbsentDays} ရက် · ခွင့်ပြု {AllowedAbsentDays} ရက်အတွင်း"
            : string.Empty;

    /// <summary>"(ယခင်လမှ ...)" — "" when nothing rolled over.</summary>
    public string BenefitsCaption => CarriedBenefits > 0 ? $"ယခင်လမှ {CarriedBenefits:N0} ပါဝင်" : string.Empty;

    /// <summary>"(ယခင်လမှ ...)" — "" when nothing rolled over.</summary>
    public string DeductionsCaption => CarriedDeductions > 0 ? $"ယခင်လမှ {CarriedDeductions:N0} ပါဝင်" : string.Empty;

    /// <summary>"ကြိုတင်ငွေ ကျန် ... မှ ..." — "" when no repayment this month.</summary>
    public string AdvanceDeductionCaption
        => AdvanceDeduction > 0 ? $"ကြိုတင်ငွေ ကြွေးကျန် {AdvanceOwed:N0} မှ လစဉ် ပြန်ဆပ်ငွေ" : string.Empty;

    /// <summary>
    /// Shared runner for the calculate and pay-out requests. IsBusy is held for the whole call,
    /// which disables both actions, and a successful response replaces every displayed figure
    /// through ApplyDetail.
    /// </summary>
    private async Task RunActionAsync(
        Func<Task<Result<SalaryPayoutDetailResponseModel>?>> call)
    {
        try
        {
            IsBusy = true;
            ErrorMessage = string.Empty;

            var result = await call();
            if (result is not null && result.IsSuccess && result.Data is not null)
            {
                ApplyDetail(result.Data);
                // Marking the row hydrated here means a later pay-out does not fetch the detail
                // again.
                IsHydrated = true;
            }
            else
            {
                ErrorMessage = result?.Message ?? "မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "လိုင်းချိတ်ဆက်မှု ချို့ယွင်းချက်: " + ex.Message;
        }
        finally
        {
            // Reset in finally, so both actions become available again after a failure or
            // exception.
            IsBusy = false;
        }
    }

    /// <summary>
    /// Copies the whole breakdown into the observable properties.
    /// </summary>
    private void ApplyDetail(SalaryPayoutDetailResponseModel data)
    {
        PayrollMonthLabel = $"{data.PayrollMonth:MMMM yyyy}";
        HasJobHistory = data.HasJobHistory;

        RawBaseSalary = data.RawBaseSalary;
        MonthlySalary = data.RawBaseSalary;
        IsProrated = data.IsProrated;
        ProratedRemainingDays = data.ProratedRemainingDays;
        BaseSalary = data.BaseSalaryUsed;
        CalendarDaysInMonth = data.CalendarDaysInMonth;
        TotalAbsentDays = data.TotalAbsentDays;
        MarkedAttendanceDays = data.MarkedAttendanceDays;
        ExpectedAttendanceDays = data.ExpectedAttendanceDays;
        // A null list from the server is replaced with an empty one, so the Count checks in the
        // attendance properties hold.
        MissingAttendanceDates = data.MissingAttendanceDates ?? new List<DateOnly>();
        RemainingAttendanceDays = data.RemainingAttendanceDays;
        AllowedAbsentDays = data.AllowedAbsentDays;
        AttendanceBonusApplied = data.AttendanceBonusApplied;
        AttendanceBonus = data.AttendanceBonus;
        AbsenceDeduction = data.AbsenceDeduction;
        TotalBenefits = data.TotalBenefits;
        TotalDeductions = data.TotalDeductions;
        AdvanceOwed = data.AdvanceOwed;
        AdvanceDeduction = data.AdvanceDeduction;
        NetPayable = data.NetPayable;
        PaymentStatus = data.PaymentStatus;
        PaidDate = data.PaidDate;
        // The caption properties are computed and have no notification attributes, so they are
        // raised by hand after the values they read have been set.
        OnPropertyChanged(nameof(ProratedCaption));
        OnPropertyChanged(nameof(AbsenceDeductionCaption));
        OnPropertyChanged(nameof(AttendanceBonusCaption));
        OnPropertyChanged(nameof(AdvanceDeductionCaption));

        // The carried amounts are set before their captions are raised, so the captions read the
        // new values.
        CarriedBenefits = data.CarriedBenefits;
        CarriedDeductions = data.CarriedDeductions;
        OnPropertyChanged(nameof(BenefitsCaption));
        OnPropertyChanged(nameof(DeductionsCaption));
        OnPropertyChanged(nameof(AttendanceProgressText));

        // The permission flags are applied last, after all the figures have been updated.
        CalculateAllowed = data.CanCalculate;
        PayOutAllowed = data.CanPayOut;
    }
}
