/*
 * Loads one staff member's attendance for a payroll month and exposes it for a detail panel with a
 * summary, a day list and a calendar grid. LoadAsync asks ApiService for the data and copies the
 * summary values into observable properties. It then refills Days and builds CalendarDays from
 * Days, so Days must be filled first. The computed caption properties are refreshed by hand once
 * loading succeeds. Failures only set ErrorMessage, and the Close command hands control back to
 * the host through CloseAction.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP.ViewModels;
using System.Collections.ObjectModel;
using System.Globalization;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;

public partial class StaffAttendanceDetailViewModel : ViewModelBase
{
    private readonly ApiService _apiService;

    public StaffAttendanceDetailViewModel()
    {
        // GetRequiredService throws if ApiService was never registered, so construction fails
        // instead of leaving a null service.
        _apiService = App.Current.Services!.GetRequiredService<ApiService>();
    }

    [ObservableProperty] private string _staffCode = string.Empty;
    [ObservableProperty] private string _staffName = string.Empty;
    [ObservableProperty] private string _periodLabel = string.Empty; // e.g. “OCTOBER 2023”
    [ObservableProperty] private int _totalPresentDays;
    [ObservableProperty] private int _totalAbsentDays;
    /// <summary>
    /// Null means no allowance rule applies: AllowedAbsentText then shows "-" and RuleCaption shows
    /// only the rule label.
    /// </summary>
    [ObservableProperty] private int? _allowedAbsentDays;
    [ObservableProperty] private decimal _bonusAmount;
    [ObservableProperty] private bool _bonusEarned;
    [ObservableProperty] private string _appliedRuleLabel = string.Empty;
    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private string _errorMessage = string.Empty;

    public ObservableCollection<AttendanceCellViewModel> Days { get; } = new();

    /// <summary>Month grid for the calendar view (blank lead-in cells included).</summary>
    public ObservableCollection<AttendanceCalendarDay> CalendarDays { get; } = new();

    /// <summary>
    /// Recomputed on each BuildCalendar call from the freshly built cells.
    /// </summary>
    [ObservableProperty] private int _unfilledDays;

    /// <summary>▣ HeaderTitle :  Staff Name  ·  Staff Code (empty parts collapse).</summary>
    public string HeaderTitle => string.Join("  ·  ",
        new[] { StaffName, StaffCode }.Where(x => !string.IsNullOrWhiteSpace(x)));

    /// <summary>▣ AllowedAbsentText :  “3” or “-” when no allowance rule.</summary>
    public string AllowedAbsentText => AllowedAbsentDays?.ToString(CultureInfo.InvariantCulture) ?? "-";

    /// <summary>▣ BonusChipText :  “✓ Attendance bonus earned · 10,000” / not-earned wording.</summary>
    public string BonusChipText => BonusEarned
        ? $"✓ ရက်မှန်ကြေး ရရှိ · {BonusAmount:N0}"
        : "ရက်မှန်ကြေး မရရှိ";

    /// <summary>▣ RuleCaption :  rule caption under Allowed absent :  “Default rule · 3 days · 10,000 MMK”.</summary>
    public string RuleCaption => AllowedAbsentDays is null
        ? AppliedRuleLabel
        : $"{AppliedRuleLabel} · ခွင့်ပြု ပျက်ရက် {AllowedAbsentDays} ရက် · ရက်မှန်ကြေး {BonusAmount:N0} MMK";

    /// <summary>Set by the host to close the detail panel (back to the grid).</summary>
    public Action? CloseAction { get; set; }

    public async Task LoadAsync(int staffId, int payrollYear, int payrollMonth)
    {
        try
        {
            IsLoading = true;
            // Cleared first so a message from an earlier failed load does not linger after a
            // retry.
            ErrorMessage = string.Empty;
            var result = await _apiService.GetStaffAttendanceDetail(new Domain.Features.StaffPayrollFeatures.StaffAttendanceFeatures.StaffAttendanceDetailRequestModel
            {
                StaffId = staffId,
                PayrollYear = payrollYear,
                PayrollMonth = payrollMonth
            });

            // A null result, a failed result, and a success with null Data all take the error
            // branch, and the earlier values stay on screen.
            if (result is not null && result.IsSuccess && result.Data is not null)
            {
                var d = result.Data;
                StaffCode = d.StaffCode;
                StaffName = d.StaffName;
                // Invariant culture plus upper-casing gives a fixed label, e.g. a period starting
                // 2023-10-01 becomes "OCTOBER 2023". The rule label below passes no culture, so it
                // uses the current one.
                PeriodLabel = d.PeriodStart.ToString("MMMM yyyy", CultureInfo.InvariantCulture).ToUpperInvariant();
                TotalPresentDays = d.TotalPresentDays;
                TotalAbsentDays = d.TotalAbsentDays;
                AllowedAbsentDays = d.AllowedAbsentDays;
                BonusAmount = d.BonusAmount;
                BonusEarned = d.BonusEarned;
                AppliedRuleLabel = d.AppliedRuleEffectiveMonth is null
                    ? "အသုံးချနိုင်သော စည်းမျဉ်း မရှိသေးပါ"
                    : $"{d.AppliedRuleEffectiveMonth.Value:MMMM yyyy} မှစတင်သော စည်းမျဉ်း";

                // Cleared so that loading another staff member or month replaces the rows instead
                // of appending to them.
                Days.Clear();
                foreach (var day in d.Days)
                    Days.Add(new AttendanceCellViewModel(day.AttendanceDate, day.Status, isInSelectedMonth: true, day.IsBeforeJoin));

                // Must come after Days is filled, because the grid is copied from Days.
                BuildCalendar(d.PeriodStart);

                // These getters are plain computed properties with no generated change
                // notification, so bindings update only through these explicit calls.
                OnPropertyChanged(nameof(HeaderTitle));
                OnPropertyChanged(nameof(AllowedAbsentText));
                OnPropertyChanged(nameof(BonusChipText));
                OnPropertyChanged(nameof(RuleCaption));
            }
            else
            {
                ErrorMessage = result?.Message ?? "အချက်အလက်များ ရှာမတွေ့ပါ။";
            }
        }
        catch (Exception ex)
        {
            // The exception text is appended to a fixed prefix, and the summary fields keep their
            // previous values.
            ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
        finally
        {
            // Runs on success, on the error branch and on exceptions, so the loading indicator
            // always clears.
            IsLoading = false;
        }
    }

    /// <summary>Build the month grid (blank lead-ins to the first weekday).</summary>
    private void BuildCalendar(DateOnly monthStart)
    {
        var today = DateOnly.FromDateTime(DateTime.Today);
        CalendarDays.Clear();
        // DayOfWeek counts from Sunday = 0, so the grid starts on Sunday; a month beginning on
        // Wednesday (3) gets three blank lead-in cells.
        for (var blank = 0; blank < (int)monthStart.DayOfWeek; blank++)
            CalendarDays.Add(AttendanceCalendarDay.Blank());
        foreach (var c in Days)
            CalendarDays.Add(new AttendanceCalendarDay(c.Date, c.Status, c.IsBeforeJoin, today));
        UnfilledDays = CalendarDays.Count(d => d.IsUnfilled);
    }

    /// <summary>
    /// Generates CloseCommand. If the host never set CloseAction, invoking the command does
    /// nothing.
    /// </summary>
    [RelayCommand]
    private void Close() => CloseAction?.Invoke();
}
