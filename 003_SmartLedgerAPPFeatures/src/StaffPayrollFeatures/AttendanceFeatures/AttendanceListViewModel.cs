/*
 * Drives a paged list of staff attendance for one week inside a payroll month. The year, month and
 * selected week hold the view's state. RebuildWeekOptions fills the week picker for the month,
 * SetWeek builds the day headers and selects a week, and the week's change handler reloads the
 * server-backed list through ServerReloadAsync. Period and week commands move through months and
 * weeks but never past the current month. The dialog commands open modal windows over the main
 * window; after fill-attendance and bonus rules the list reloads, since both can change what the
 * rows show.
 */
using Admin.App.Apis;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Features.StaffPayrollFeatures.StaffAttendanceFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;
using SmartLedgerAPP.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;

/// <summary>
/// The weekly attendance overview of a payroll month: one row per staff member with the marks of
/// the chosen week and the month's totals. Opens fill-attendance, bonus rules and a member's month.
/// </summary>
public partial class AttendanceListViewModel : ViewModelBase, ITabRefreshable
{
    private readonly ApiService _apiService;

    /// <summary>
    /// Calls ServerReloadAsync with its page settings whenever it loads.
    /// </summary>
    public DataListViewModel<AttendanceRowViewModel> ListContext { get; }

    [ObservableProperty] private int _selectedYear;
    [ObservableProperty] private int _selectedMonth;
    [ObservableProperty] private string _periodLabel = string.Empty;
    [ObservableProperty] private WeekRangeOption? _selectedWeek;
    [ObservableProperty] private string _errorMessage = string.Empty;

    public ObservableCollection<WeekRangeOption> WeekOptions { get; } = new();
    public ObservableCollection<DayHeaderViewModel> DayHeaders { get; } = new();

    /// <summary>
    /// Set while WeekOptions is cleared and refilled, so the change handler ignores the null
    /// selection this causes.
    /// </summary>
    private bool _isRebuildingWeeks;

    public AttendanceListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();

        var today = DateOnly.FromDateTime(DateTime.Today);
        SelectedYear = today.Year;
        SelectedMonth = today.Month;
        RebuildWeekOptions();
        var currentWeek = AttendanceWeekHelper.GetWeekContaining(today);
        // Prefers the week that starts where today's week starts, else the month's first week.
        // ListContext is still null here, so the change handler returns early and no load runs
        // yet.
        SetWeek(WeekOptions.FirstOrDefault(w => w.WeekStart == currentWeek.WeekStart) ?? WeekOptions.FirstOrDefault());

        // Created last, so its first load asks for the week chosen above.
        ListContext = new DataListViewModel<AttendanceRowViewModel>(ServerReloadAsync);
    }

    /// <summary>
    /// Re-runs the current server query when the tab is activated again.
    /// </summary>
    public Task RefreshAsync() => ListContext.ReloadServerDataAsync();

    private async Task<PagedResult<AttendanceRowViewModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        // With no week there is nothing to ask for: an empty page and no error.
        if (SelectedWeek is null) return new PagedResult<AttendanceRowViewModel>();

        try
        {
            ErrorMessage = string.Empty;
            var response = await _apiService.GetStaffAttendanceWeeklyGrid(new StaffAttendanceGridRequestModel
            {
                WeekStart = SelectedWeek.WeekStart,
                WeekEnd = SelectedWeek.WeekEnd,
                PayrollYear = SelectedYear,
                PayrollMonth = SelectedMonth,
                PageSetting = pageSetting
            });

            if (response is { IsSuccess: true, Data: not null })
            {
                // Each row gets the payroll year and month along with its server data; a missing
                // list becomes an empty page.
                return new PagedResult<AttendanceRowViewModel>
                {
                    Items = (response.Data.DataList ?? new())
                        .Select(r => new AttendanceRowViewModel(r, SelectedYear, SelectedMonth))
                        .ToList(),
                    TotalCount = response.Data.TotalCount
                };
            }

            // A failed reply keeps its server message, or a generic one, and the list shows an
            // empty page.
            ErrorMessage = response?.Message ?? "ဒေတာ ရယူ၍မရပါ။";
        }
        catch (Exception ex)
        {
            ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }

        return new PagedResult<AttendanceRowViewModel>();
    }

    private void RebuildWeekOptions()
    {
        _isRebuildingWeeks = true;
        WeekOptions.Clear();
        foreach (var week in AttendanceWeekHelper.GetWeekRangesForMonth(SelectedYear, SelectedMonth))
            WeekOptions.Add(week);
        _isRebuildingWeeks = false;

        PeriodLabel = new DateOnly(SelectedYear, SelectedMonth, 1)
            .ToString("MMMM yyyy", CultureInfo.InvariantCulture)
            .ToUpperInvariant();
    }

    /// <summary>Selects a week and rebuilds the day headers for it.</summary>
    private void SetWeek(WeekRangeOption? week)
    {
        // The headers are built first, so the change handler below finds them current.
        DayHeaders.Clear();
        if (week is not null)
        {
            // One header per day from WeekStart to WeekEnd inclusive; each header also gets the
            // payroll month.
            for (var d = week.WeekStart; d <= week.WeekEnd; d = d.AddDays(1))
                DayHeaders.Add(new DayHeaderViewModel(d, SelectedYear, SelectedMonth));
        }
        // This assignment runs OnSelectedWeekChanged, which reloads the list.
        SelectedWeek = week;
    }

    partial void OnSelectedWeekChanged(WeekRangeOption? value)
    {
        // Whether there is a next week depends on the selected week, so it is checked again on
        // every change, including to null.
        NextWeekCommand.NotifyCanExecuteChanged();
        // Clearing the options while rebuilding sets the picker's selection to null; that is not a
        // choice of the user.
        if (_isRebuildingWeeks || value is null || ListContext is null) return;
        // A pick made in the week picker arrives without matching headers, so SetWeek builds them.
        // Its assignment of the same value raises no second change, so the list reloads once.
        if (DayHeaders.FirstOrDefault()?.Date != value.WeekStart)
            SetWeek(value);
        // Not awaited, as a property-change handler is synchronous.
        _ = ListContext.ReloadServerDataAsync();
    }

    /// <summary>
    /// The next-period check depends on both year and month.
    /// </summary>
    partial void OnSelectedYearChanged(int value) => NextPeriodCommand.NotifyCanExecuteChanged();

    partial void OnSelectedMonthChanged(int value) => NextPeriodCommand.NotifyCanExecuteChanged();

    /// <summary>
    /// Rebuilds the weeks for the new month, then selects its last or first week; that selection
    /// triggers the reload.
    /// </summary>
    private void MoveToMonth(DateOnly month, bool lastWeek)
    {
        SelectedYear = month.Year;
        SelectedMonth = month.Month;
        RebuildWeekOptions();
        SetWeek(lastWeek ? WeekOptions.LastOrDefault() : WeekOptions.FirstOrDefault());
    }

    /// <summary>
    /// Going back lands on the previous month's last week, the one next to the week just left.
    /// </summary>
    [RelayCommand]
    private void PreviousPeriod() => MoveToMonth(new DateOnly(SelectedYear, SelectedMonth, 1).AddMonths(-1), lastWeek: true);

    [RelayCommand(CanExecute = nameof(CanGoNextPeriod))]
    private void NextPeriod() => MoveToMonth(new DateOnly(SelectedYear, SelectedMonth, 1).AddMonths(1), lastWeek: false);

    /// <summary>The overview goes no further than the current month.</summary>
    private bool CanGoNextPeriod()
    {
        var today = DateTime.Today;
        // For example, with today in the current year's third month, the second month may step
        // forward but the third may not; any earlier year always may.
        return SelectedYear < today.Year || (SelectedYear == today.Year && SelectedMonth < today.Month);
    }

    [RelayCommand]
    private void PreviousWeek() => StepWeek(-7);

    [RelayCommand(CanExecute = nameof(CanGoNextWeek))]
    private void NextWeek() => StepWeek(7);

    private bool CanGoNextWeek()
    {
        if (SelectedWeek is null) return false;
        var nextStart = SelectedWeek.WeekStart.AddDays(7);
        var today = DateOnly.FromDateTime(DateTime.Today);
        // A week starting later in the current month, even after today, is allowed; one starting
        // in a later month is not.
        return nextStart.Year < today.Year || (nextStart.Year == today.Year && nextStart.Month <= today.Month);
    }

    /// <summary>The viewed month follows the start of the week, as in fill-attendance.</summary>
    private void StepWeek(int days)
    {
        if (SelectedWeek is null) return;
        var newStart = SelectedWeek.WeekStart.AddDays(days);
        // Crossing into another month rebuilds the week list first, so the lookup below searches
        // the new month's weeks.
        if (newStart.Year != SelectedYear || newStart.Month != SelectedMonth)
        {
            SelectedYear = newStart.Year;
            SelectedMonth = newStart.Month;
            RebuildWeekOptions();
        }
        // If no week of the month starts exactly on newStart, SetWeek gets null: the headers are
        // cleared and, since the handler ignores null, nothing reloads.
        SetWeek(WeekOptions.FirstOrDefault(w => w.WeekStart == newStart));
    }

    [RelayCommand]
    private async Task OpenBonusSettingsAsync()
    {
        var dialog = new AttendanceBonusSettingPanelView { DataContext = new AttendanceBonusSettingPanelViewModel() };
        // Outside a classic desktop lifetime no dialog is shown, but the list still reloads.
        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // Awaiting ShowDialog holds this command until the window closes, so the reload below
            // sees any changes made in it.
            await dialog.ShowDialog(desktop.MainWindow!);
        }

        // A rule added or changed decides whether the bonus is kept, so the rows are read again.
        await ListContext.ReloadServerDataAsync();
    }

    [RelayCommand]
    private async Task OpenAttendanceEntryAsync()
    {
        var dialog = new FillAttendanceView { DataContext = new FillAttendanceViewModel() };
        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow!);
        }

        await ListContext.ReloadServerDataAsync();
    }

    [RelayCommand]
    private async Task ViewDetailsAsync(AttendanceRowViewModel? row)
    {
        if (row is null) return;

        var detail = new StaffAttendanceDetailViewModel();
        // The details are loaded before the window opens, so it appears already filled.
        await detail.LoadAsync(row.StaffId, SelectedYear, SelectedMonth);

        var dialog = new StaffAttendanceDetailView { DataContext = detail };
        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow!);
        }
    }
}
