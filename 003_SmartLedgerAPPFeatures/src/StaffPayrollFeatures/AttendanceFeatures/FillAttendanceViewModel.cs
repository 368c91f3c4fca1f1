using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Features.StaffPayrollFeatures.StaffAttendanceFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using Shared.Models;
using SmartLedgerAPP.Features.Reusable;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;
using System.Collections.ObjectModel;
using System.Globalization;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;

public partial class FillAttendanceViewModel : ViewModelBase
{
    // Title passed to the dialog service for every save-related dialog.
    private const string SaveDialogTitle = "တက်ရောက်မှု သိမ်းဆည်းခြင်း";

    private readonly ApiService _apiService;
    private readonly IDialogService _dialogService;

    // Host-provided close hook.
    public Action? CloseAction { get; set; }

    [ObservableProperty]
    private int _selectedYear;

    [ObservableProperty]
    private int _selectedMonth;

    [ObservableProperty]
    private string _monthLabel = string.Empty;

    [ObservableProperty]
    private WeekRangeOption? _selectedWeekRange;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private bool _isEmpty;

    [ObservableProperty]
    private string _emptyMessage = "မှတ်တမ်း မရှိသေးပါ။";

    [ObservableProperty]
    private bool _isSaving;

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    [ObservableProperty]
    private string _statusMessage = string.Empty;

    // Counts grid loads, so that only the latest one fills Rows and ends IsLoading.
    private int _loadGeneration;

    public ObservableCollection<WeekRangeOption> WeekRangeOptions { get; } = [];
    public ObservableCollection<FillAttendanceRowViewModel> Rows { get; } = [];
    public ObservableCollection<DayHeaderViewModel> DayHeaders { get; } = [];

    public FillAttendanceViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _dialogService = App.Current.Services.GetRequiredService<IDialogService>();

        var today = DateOnly.FromDateTime(DateTime.Today);

        SelectedYear = today.Year;
        SelectedMonth = today.Month;

        RebuildWeekOptionsForCurrentMonth();

        var currentWeek = AttendanceWeekHelper.GetWeekContaining(today);
        // A week matches only when both its start and its end equal the current week's.
        SelectedWeekRange = WeekRangeOptions.FirstOrDefault(w =>
                                w.WeekStart == currentWeek.WeekStart && w.WeekEnd == currentWeek.WeekEnd)
                            // Fall back to the first week of the month when the current week isn't listed.
                            ?? WeekRangeOptions.FirstOrDefault();

        RebuildDayHeaders();
    }

    private void RebuildDayHeaders()
    {
        // With no week selected, there are no columns to show.
        if (SelectedWeekRange is null)
        {
            DayHeaders.Clear();
            return;
        }

        var newHeaders = new List<DayHeaderViewModel>(7);
        for (var d = SelectedWeekRange.WeekStart; d <= SelectedWeekRange.WeekEnd; d = d.AddDays(1))
        {
            newHeaders.Add(new DayHeaderViewModel(d, SelectedYear, SelectedMonth));
        }

        // Update by index instead of Clear-then-Add, so a week of the same length raises only
        // replace notifications and the header collection never passes through empty.
        for (var i = 0; i < newHeaders.Count; i++)
        {
            if (i < DayHeaders.Count) DayHeaders[i] = newHeaders[i];
            else DayHeaders.Add(newHeaders[i]);
        }

        while (DayHeaders.Count > newHeaders.Count)
            DayHeaders.RemoveAt(DayHeaders.Count - 1);
    }

    private void RebuildWeekOptionsForCurrentMonth()
    {
        WeekRangeOptions.Clear();
        var weeks = AttendanceWeekHelper.GetWeekRangesForMonth(SelectedYear, SelectedMonth);
        foreach (var w in weeks)
        {
            WeekRangeOptions.Add(w);
        }

        // InvariantCulture gives English month names whatever the system culture. Month 3 renders
        // as "MARCH" followed by the year.
        MonthLabel = new DateOnly(SelectedYear, SelectedMonth, 1)
            .ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture)
            .ToUpperInvariant();
    }

    [RelayCommand]
    private void PreviousMonth()
    {
        // Day 1 keeps AddMonths from clamping the day. It also rolls the year over, so month 1
        // steps back to month 12 of the previous year.
        var current = new DateOnly(SelectedYear, SelectedMonth, 1);
        var prev = current.AddMonths(-1);
        // Each assignment re-evaluates NextMonth through the On...Changed hooks.
        SelectedYear = prev.Year;
        SelectedMonth = prev.Month;
        RebuildWeekOptionsForCurrentMonth();
        // Default to last week of previous month — the more recent one relative to current month.
        SelectedWeekRange = WeekRangeOptions.LastOrDefault();
    }

    [RelayCommand(CanExecute = nameof(CanGoNext))]
    private void NextMonth()
    {
        var current = new DateOnly(SelectedYear, SelectedMonth, 1);
        var next = current.AddMonths(1);
        SelectedYear = next.Year;
        SelectedMonth = next.Month;
        RebuildWeekOptionsForCurrentMonth();
        SelectedWeekRange = WeekRangeOptions.FirstOrDefault();
    }

    /// <summary>
    /// False while viewing the current month. Example: viewing month 12 of last year while today is
    /// in month 1 gives true, because the year is lower.
    /// </summary>
    private bool CanGoNext()
    {
        var now = DateTime.Today;
        return SelectedYear < now.Year
               || (SelectedYear == now.Year && SelectedMonth < now.Month);
    }

    [RelayCommand]
    private void PreviousWeek()
    {
        if (SelectedWeekRange is null) return;
        var newStart = SelectedWeekRange.WeekStart.AddDays(-7);
        // The month must be synced first, because the lookup below searches WeekRangeOptions, and
        // those must already be the new month's weeks.
        SyncMonthToWeek(newStart);
        // Null when no listed week starts on newStart. A null selection skips loading, and the
        // grid keeps what it showed before.
        SelectedWeekRange = WeekRangeOptions.FirstOrDefault(w => w.WeekStart == newStart);
    }

    [RelayCommand(CanExecute = nameof(CanGoNextWeek))]
    private void NextWeek()
    {
        if (SelectedWeekRange is null) return;
        var newStart = SelectedWeekRange.WeekStart.AddDays(7);
        SyncMonthToWeek(newStart);
        SelectedWeekRange = WeekRangeOptions.FirstOrDefault(w => w.WeekStart == newStart);
    }

    private bool CanGoNextWeek()
    {
        if (SelectedWeekRange is null) return false;
        var nextStart = SelectedWeekRange.WeekStart.AddDays(7);
        var today = DateOnly.FromDateTime(DateTime.Today);

        // Mirror CanGoNext: allow stepping into any week that starts in the current month or earlier
        // (including past months). Block only if the next week starts in a strictly future month.
        if (nextStart.Year < today.Year) return true;
        // This allows a week that starts later in the current month, even after today. Its future
        // days load as read-only cells.
        if (nextStart.Year == today.Year && nextStart.Month <= today.Month) return true;
        return false;
    }

    /// <summary>
    /// The viewed month follows the week's start date. Options are rebuilt only when that month
    /// changes, because rebuilding clears the list.
    /// </summary>
    private void SyncMonthToWeek(DateOnly weekStart)
    {
        if (weekStart.Year != SelectedYear || weekStart.Month != SelectedMonth)
        {
            SelectedYear = weekStart.Year;
            SelectedMonth = weekStart.Month;
            RebuildWeekOptionsForCurrentMonth();
        }
    }

    partial void OnSelectedYearChanged(int value)
    {
        NextMonthCommand.NotifyCanExecuteChanged();
    }

    partial void OnSelectedMonthChanged(int value)
    {
        NextMonthCommand.NotifyCanExecuteChanged();
    }

    partial void OnSelectedWeekRangeChanged(WeekRangeOption? value)
    {
        // NextWeek's availability depends on the selected week, so it is re-evaluated on every
        // selection change, including a change to null.
        NextWeekCommand.NotifyCanExecuteChanged();
        if (value is null) return;
        // Fire-and-forget. LoadGridAsync catches its own exceptions and resets IsLoading.
        _ = LoadGridAsync();
    }

    [RelayCommand]
    private async Task RefreshAsync() => await LoadGridAsync();

    private async Task LoadGridAsync()
    {
        if (SelectedWeekRange is null) return;
        var generation = ++_loadGeneration;
        try
        {
            IsLoading = true;
            ErrorMessage = string.Empty;
            StatusMessage = string.Empty;

            // Ensure day headers reflect the currently-selected week.
            RebuildDayHeaders();

            // today computed once here so a render pass is consistent — not per-cell, to avoid day-flip
            // mid-render and to keep per-cell work to a field read.
            var today = DateOnly.FromDateTime(DateTime.Today);

            // Fetch the full staff list in one request.
            const int fullPageSize = int.MaxValue;
            var resp = await _apiService.GetStaffAttendanceWeeklyGrid(new StaffAttendanceGridRequestModel
            {
                WeekStart = SelectedWeekRange.WeekStart,
                WeekEnd = SelectedWeekRange.WeekEnd,
                PayrollYear = SelectedYear,
                PayrollMonth = SelectedMonth,
                PageSetting = new PageSettingModel { PageNo = 1, PageSize = fullPageSize }
            });
            // A later load (another week, or a refresh) started while this one waited; its rows win.
            if (generation != _loadGeneration) return;

            // Rows are cleared only after the fetch returns, so the previous week's rows stay
            // visible while loading. If the request throws, this line is never reached and the old
            // rows remain.
            Rows.Clear();
            if (resp is { IsSuccess: true, Data: not null })
            {
                foreach (var srvRow in resp.Data.DataList ?? new List<StaffAttendanceGridRowResponseModel>())
                {
                    var rowVm = new FillAttendanceRowViewModel(
                        staffId: srvRow.StaffId,
                        staffCode: srvRow.StaffCode,
                        staffName: srvRow.StaffName,
                        joinDate: srvRow.JoinDate,
                        weekStart: srvRow.Days.Count > 0 ? srvRow.Days[0].AttendanceDate : default,
                        weekEnd: srvRow.Days.Count > 0 ? srvRow.Days[^1].AttendanceDate : default)
                    {
                        SupervisorId = srvRow.SupervisorId,
                        // Month-indexed payroll status: this flag is meaningful for the page's current
                        // (Year, Month) view only.
                        IsPayrollPaid = srvRow.IsPayrollPaid,
                        PaidTooltip = PaidTooltipFor(SelectedYear, SelectedMonth)
                    };

                    // Map day cells. Future cells are read-only.
                    foreach (var dayResp in srvRow.Days)
                    {
                        var cell = new FillAttendanceCellViewModel(
                            date: dayResp.AttendanceDate,
                            savedStatus: dayResp.Status,
                            isFutureDate: dayResp.AttendanceDate > today,
                            joinDate: srvRow.JoinDate);
                        rowVm.Days.Add(cell);
                    }

                    Rows.Add(rowVm);
                }
            }
            else
            {
                ErrorMessage = resp?.Message ?? "ဒေတာ ရယူ၍မရပါ။";
            }
        }
        catch (Exception ex)
        {
            // A superseded load's failure is not shown; the latest load reports its own.
            if (generation == _loadGeneration)
                ErrorMessage = $"ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: {ex.Message}";
        }
        finally
        {
            if (generation == _loadGeneration)
            {
                IsLoading = false;
                // This runs after ErrorMessage is final, so the empty-state text reflects whether this
                // load failed.
                EmptyMessage = ListStateMessages.For(loadFailed: !string.IsNullOrEmpty(ErrorMessage));
                IsEmpty = Rows.Count == 0;
            }
        }
    }

    // Month-indexed "Paid" tooltip, shown for rows paid for the month being viewed.
    internal static string PaidTooltipFor(int year, int month) =>
        new DateOnly(year, month, 1).ToString("MMMM yyyy", CultureInfo.InvariantCulture)
        + " လစာ ထုတ်ပေးပြီးပါပြီ။ ဤလ၏ တက်ရောက်မှု ပြင်ဆင်ချက်များသည် ထုတ်ပေးပြီးသော လစာကို မပြောင်းလဲပါ။";

    [RelayCommand]
    private async Task SaveAsync()
    {
        // Snapshot rows and cells before the await, so the results are matched against exactly the
        // entries that were sent.
        var dirtyCells = Rows
            .SelectMany(row => row.Days.Select(cell => (Row: row, Cell: cell)))
            .Where(x => x.Cell.HasUnsavedChange)
            .ToList();

        // With nothing changed, no request is made and the existing messages stay.
        if (dirtyCells.Count == 0) return;

        IsSaving = true;
        ErrorMessage = string.Empty;
        StatusMessage = string.Empty;
        try
        {
            var resp = await _apiService.MarkStaffAttendanceBatch(new StaffAttendanceMarkBatchRequestModel
            {
                Entries = dirtyCells.Select(x => new StaffAttendanceMarkRequestModel
                {
                    StaffId = x.Row.StaffId,
                    SupervisorId = x.Row.SupervisorId,
                    AttendanceDate = x.Cell.Date,
                    Status = x.Cell.Status
                }).ToList()
            });

            if (resp is { IsSuccess: true, Data: not null })
            {
                // Results are keyed by (StaffId, AttendanceDate). A repeated pair makes
                // ToDictionary throw, and the catch below reports it as a connection error.
                var resultByKey = resp.Data.Results.ToDictionary(r => (r.StaffId, r.AttendanceDate));
                foreach (var (row, cell) in dirtyCells)
                {
                    // A cell with no matching result, or with a failed one, keeps
                    // HasUnsavedChange, so the next save sends it again.
                    if (resultByKey.TryGetValue((row.StaffId, cell.Date), out var result) && result.IsSuccess)
                    {
                        // Flip the cell to saved without removing it from the grid.
                        cell.MarkSaved();
                    }
                }

                // How many of the just-saved entries land in a month whose payroll was already disbursed
                // (so the edit does not change that month's salary). The batch is issued from the
                // currently-displayed month, so count those rows against the displayed (Year, Month).
                var paidAffected = dirtyCells
                    .Where(x => x.Row.IsPayrollPaid
                                && x.Cell.Date.Year == SelectedYear
                                && x.Cell.Date.Month == SelectedMonth)
                    .Select(x => x.Row.StaffId)
                    .Distinct()
                    .Count();

                // A successful response can still carry per-entry failures, so the outcome depends
                // on FailureCount and not only on IsSuccess.
                if (resp.Data.FailureCount == 0)
                {
                    StatusMessage = paidAffected > 0
                        ? $"သိမ်းဆည်းပြီးပါပြီ။ လစာ ထုတ်ပေးပြီးသော ဝန်ထမ်း {paidAffected} ဦး၏ ပြင်ဆင်ချက်များသည် ထုတ်ပေးပြီးသော လစာကို မပြောင်းလဲပါ။"
                        : "သိမ်းဆည်းပြီးပါပြီ။";
                    await _dialogService.ValidateApiResponse(resp, title: SaveDialogTitle);
                }
                else
                {
                    // The backend rejected one or more cells. Cells the backend accepted were already
                    // marked Saved above.
                    ErrorMessage = $"{resp.Data.FailureCount} ရက်ကို သိမ်းဆည်း၍မရပါ။ ထပ်မံကြိုးစားပါ။";
                    await _dialogService.ShowDialogAsync(
                        SaveDialogTitle,
                        ErrorMessage,
                        EnumDialogType.Error);
                }
            }
            else
            {
                ErrorMessage = resp?.Message ?? "သိမ်းဆည်း၍မရပါ။";
                await _dialogService.ValidateApiResponse(resp, title: SaveDialogTitle);
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = $"လိုင်းချိတ်ဆက်မှု ချို့ယွင်းချက်: {ex.Message}";
            await _dialogService.ShowDialogAsync(
                SaveDialogTitle,
                ErrorMessage,
                EnumDialogType.Error);
        }
        finally
        {
            // Always reset, even after an exception, so saving can run again.
            IsSaving = false;
        }
    }

    [RelayCommand]
    private void Close()
    {
        // The host supplies the action that leaves this page.
        CloseAction?.Invoke();
    }
}
