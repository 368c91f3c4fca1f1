/*
 * Backs the salary-advance form. It loads the staff lookup list, and when a staff member is picked
 * it fetches that person's details and advance history from ApiService and sums the history into
 * totals. One StaffSalaryAdvanceRequestModel held in Advance is the shared state: the nullable
 * amounts, the withdrawal year and month and the settled flags all write through to it, so it is
 * what gets validated and sent. Submitting creates a new advance in create mode, or updates only
 * the monthly repayment of the chosen history row in edit mode. The same class also drives the
 * separate edit window, which is filled by LoadAdvanceDataAsync and closed through CloseAction.
 */
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Admin.App.Apis;
using Domain.Features.StaffPayrollFeatures.StaffFeatures;
using Domain.Features.StaffPayrollFeatures.StaffSalaryAdvanceFeatures;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.StaffSalaryAdvanceFeatures;

public partial class StaffSalaryAdvanceFormViewModel : ViewModelBase
{
    private readonly ApiService _apiService;
    private readonly IDialogService _dialogService;

    /// <summary>
    /// The request model that validation, create, update and delete all read. This class only
    /// mutates its fields and never assigns a new instance, so raising PropertyChanged for Advance
    /// is how bound views learn of changes.
    /// </summary>
    [ObservableProperty]
    private StaffSalaryAdvanceRequestModel _advance = new();

    /// <summary>
    /// Read-only alias of RemainingAmount. The remaining-amount and advance-amount handlers raise
    /// its notification by hand because it has no generated one.
    /// </summary>
    public decimal? RemainingBalance => RemainingAmount;

    /// <summary>
    /// Changing the selection copies the id and labels into Advance and the form, then starts
    /// loading that person's details and history unless InitializeForStaffAsync is running.
    /// </summary>
    [ObservableProperty]
    private StaffLookupResponseModel? _selectedStaff;

    [ObservableProperty]
    private ObservableCollection<StaffLookupResponseModel> _activeEmployees = new();

    /// <summary>
    /// Cleared when a save, update or delete starts; set on validation failure, an unsuccessful
    /// response or an exception.
    /// </summary>
    [ObservableProperty]
    private string _errorMessage = string.Empty;

    /// <summary>
    /// True while a save or delete request runs; each command resets it in a finally block, so it
    /// clears even after an exception.
    /// </summary>
    [ObservableProperty]
    private bool _isSaving;

    [ObservableProperty]
    private string _selectedEmployeeName = string.Empty;

    [ObservableProperty]
    private string _selectedEmployeePosition = string.Empty;

    [ObservableProperty]
    private string _selectedEmployeeNrc = string.Empty;

    /// <summary>
    /// Filled only from the GetStaffById response; reset to 0 when no staff is selected or the load
    /// throws.
    /// </summary>
    [ObservableProperty]
    private decimal _selectedEmployeeBaseSalary;

    /// <summary>
    /// Edit mode is entered by picking a history row; OnIsEditModeChanged raises the notifications
    /// for this and SubmitButtonText.
    /// </summary>
    public bool IsCreateMode => !IsEditMode;
    public string SubmitButtonText => IsEditMode ? "ပြင်ဆင်မည်" : "ထုတ်ယူမည်";

    /// <summary>
    /// Invariant N2 formatting, e.g. 1234567.5 shows as "1,234,567.50".
    /// </summary>
    public string SelectedEmployeeBaseSalaryText => SelectedEmployeeBaseSalary.ToString(
        "N2",
        System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Each change of year or month runs SyncWithdrawalMonth, which pins Advance.AdvanceDate to day
    /// 1 of that month.
    /// </summary>
    [ObservableProperty]
    private int _withdrawalYear;

    [ObservableProperty]
    private int _withdrawalMonthNumber;

    /// <summary>
    /// Nullable so an empty box means no value; the change handler stores null in Advance as 0.
    /// </summary>
    [ObservableProperty]
    private decimal? _advanceAmount;

    [ObservableProperty]
    private decimal? _monthlyRepaymentAmount;

    [ObservableProperty]
    private decimal? _remainingAmount;

    /// <summary>
    /// Two-way text for the amount box. The setter strips commas and parses invariantly with
    /// NumberStyles.Any, so "1,500" gives 1500 and the box then shows "1,500.00". Text that does
    /// not parse leaves the amount unchanged, but both notifications still fire, so a bound box
    /// re-reads the last valid formatted value.
    /// </summary>
    public string AdvanceAmountText
    {
        get => AdvanceAmount.HasValue
            ? string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:N2}", AdvanceAmount.Value)
            : string.Empty;
        set
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                AdvanceAmount = null;
            }
            else if (decimal.TryParse(value.Replace(",", ""), System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out var result))
            {
                AdvanceAmount = result;
            }
            OnPropertyChanged(nameof(AdvanceAmountText));
            OnPropertyChanged(nameof(AdvanceAmount));
        }
    }

    /// <summary>
    /// Same parse and format rules as AdvanceAmountText, applied to the monthly repayment.
    /// </summary>
    public string MonthlyRepaymentAmountText
    {
        get => MonthlyRepaymentAmount.HasValue
            ? string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:N2}", MonthlyRepaymentAmount.Value)
            : string.Empty;
        set
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                MonthlyRepaymentAmount = null;
            }
            else if (decimal.TryParse(value.Replace(",", ""), System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out var result))
            {
                MonthlyRepaymentAmount = result;
            }
            OnPropertyChanged(nameof(MonthlyRepaymentAmountText));
            OnPropertyChanged(nameof(MonthlyRepaymentAmount));
        }
    }

    /// <summary>
    /// Same parse and format rules as AdvanceAmountText, applied to the remaining balance.
    /// </summary>
    public string RemainingAmountText
    {
        get => RemainingAmount.HasValue
            ? string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:N2}", RemainingAmount.Value)
            : string.Empty;
        set
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                RemainingAmount = null;
            }
            else if (decimal.TryParse(value.Replace(",", ""), System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out var result))
            {
                RemainingAmount = result;
            }
            OnPropertyChanged(nameof(RemainingAmountText));
            OnPropertyChanged(nameof(RemainingAmount));
        }
    }

    public bool CanEditDetails => !IsCleared;

    /// <summary>
    /// IsCleared and IsSettled are two names for the one Advance.IsSettled flag. Each setter writes
    /// only when the value differs and raises both names plus CanEditDetails, so bindings to either
    /// name stay in step.
    /// </summary>
    public bool IsCleared
    {
        get => Advance.IsSettled;
        set
        {
            if (Advance.IsSettled != value)
            {
                Advance.IsSettled = value;
                OnPropertyChanged(nameof(IsCleared));
                OnPropertyChanged(nameof(IsSettled));
                OnPropertyChanged(nameof(CanEditDetails));
            }
        }
    }

    public bool IsSettled
    {
        get => Advance.IsSettled;
        set
        {
            if (Advance.IsSettled != value)
            {
                Advance.IsSettled = value;
                OnPropertyChanged(nameof(IsSettled));
                OnPropertyChanged(nameof(IsCleared));
                OnPropertyChanged(nameof(CanEditDetails));
            }
        }
    }

    /// <summary>
    /// Set by the hosting window. It is invoked with true after a successful update or delete and
    /// with false on cancel; when it is null, the window is left open.
    /// </summary>
    public Action<bool>? CloseAction { get; set; }

    /// <summary>
    /// Advances of the selected staff member as returned by the API. It is changed only on the UI
    /// thread, and each reload is followed by RecalculateTotals.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<StaffSalaryAdvanceResponseModel> _advanceHistory = new();

    [ObservableProperty]
    private decimal _totalAdvanceAmount;

    [ObservableProperty]
    private decimal _totalMonthlyRepaymentAmount;

    [ObservableProperty]
    private decimal _totalRemainingAmount;

    public string TotalAdvanceAmountText => TotalAdvanceAmount.ToString(
        "N2",
        System.Globalization.CultureInfo.InvariantCulture);

    public string TotalMonthlyRepaymentAmountText => TotalMonthlyRepaymentAmount.ToString(
        "N2",
        System.Globalization.CultureInfo.InvariantCulture);

    public string TotalRemainingAmountText => TotalRemainingAmount.ToString(
        "N2",
        System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Picking a row fills the form and enters edit mode. Setting it to null returns the form to
    /// create mode, unless ResetToCreateMode is the one clearing it.
    /// </summary>
    [ObservableProperty]
    private StaffSalaryAdvanceResponseModel? _selectedHistoryItem;

    [ObservableProperty]
    private bool _isEditMode;

    /// <summary>
    /// Guards OnSelectedHistoryItemChanged while ResetToCreateMode nulls the selection, so that
    /// method is not re-entered.
    /// </summary>
    private bool _isResettingHistorySelection;
    /// <summary>
    /// True while InitializeForStaffAsync sets SelectedStaff, so the change handler skips its own
    /// load; the initializer loads the context itself afterwards.
    /// </summary>
    private bool _isInitializingStaffSelection;
    /// <summary>
    /// Holds the lookup load started by the constructor, so LoadActiveEmployeesAsync can join it
    /// instead of sending a second request.
    /// </summary>
    private Task? _activeEmployeesLoadTask;

    public StaffSalaryAdvanceFormViewModel()
    {
        // Both services come from App.Current.Services, so the service provider must be built
        // before this view model is constructed.
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _dialogService = App.Current.Services.GetRequiredService<IDialogService>();

        // Defaults to the current month; through SyncWithdrawalMonth this sets Advance.AdvanceDate
        // to day 1 of it, so a form opened mid-month starts on the 1st.
        var today = DateOnly.FromDateTime(DateTime.Today);
        WithdrawalYear = today.Year;
        WithdrawalMonthNumber = today.Month;

        // Started without awaiting; the task is kept so later callers can await the same load.
        _activeEmployeesLoadTask = LoadActiveEmployeesCoreAsync();
    }

    /// <summary>
    /// Bridges DateOnly to the picker's DateTimeOffset: the getter uses midnight with the local
    /// offset, and a null from the picker is ignored. If the picked year or month differs,
    /// SyncWithdrawalMonth resets the day to 1, so picking the 20th of another month stores the
    /// 1st. If both are unchanged, no change handler runs and the picked day is kept.
    /// </summary>
    public DateTimeOffset? AdvanceDateOffset
    {
        get => new DateTimeOffset(Advance.AdvanceDate.ToDateTime(TimeOnly.MinValue));
        set
        {
            if (!value.HasValue)
                return;

            Advance.AdvanceDate = DateOnly.FromDateTime(value.Value.Date);
            WithdrawalYear = Advance.AdvanceDate.Year;
            WithdrawalMonthNumber = Advance.AdvanceDate.Month;
            OnPropertyChanged(nameof(AdvanceDateOffset));
        }
    }

    /// <summary>
    /// A month outside 1 to 12 is ignored, so a half-set value never reaches the DateOnly
    /// constructor. Otherwise the advance date becomes day 1 of the chosen year and month.
    /// </summary>
    private void SyncWithdrawalMonth()
    {
        if (WithdrawalMonthNumber is <= 0 or > 12)
            return;

        Advance.AdvanceDate = new DateOnly(WithdrawalYear, WithdrawalMonthNumber, 1);
        OnPropertyChanged(nameof(WithdrawalMonthLabel));
        OnPropertyChanged(nameof(SelectedMonthYearText));
        OnPropertyChanged(nameof(AdvanceDateOffset));
    }

    /// <summary>
    /// Upper-cased invariant month name and year; month 3 gives "MARCH " followed by the four-digit
    /// year. It is empty for an out-of-range month.
    /// </summary>
    public string WithdrawalMonthLabel
    {
        get
        {
            if (WithdrawalMonthNumber is <= 0 or > 12)
                return string.Empty;

            return new DateOnly(WithdrawalYear, WithdrawalMonthNumber, 1)
                .ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture)
                .ToUpperInvariant();
        }
    }

    public string SelectedMonthYearText => WithdrawalMonthLabel;

    /// <summary>
    /// Alias commands that forward to the withdrawal-month commands, so views can bind to either
    /// name.
    /// </summary>
    [RelayCommand]
    private void PreviousMonth()
    {
        PreviousWithdrawalMonth();
    }

    [RelayCommand]
    private void NextMonth()
    {
        NextWithdrawalMonth();
    }

    [RelayCommand]
    private void PreviousWithdrawalMonth()
    {
        // AddMonths handles the year rollover, so January minus one gives December of the previous
        // year. Setting the year first runs SyncWithdrawalMonth with the new year and the old
        // month, which is still a valid date; setting the month then runs it again.
        var current = new DateOnly(WithdrawalYear, WithdrawalMonthNumber, 1).AddMonths(-1);
        WithdrawalYear = current.Year;
        WithdrawalMonthNumber = current.Month;
    }

    [RelayCommand]
    private void NextWithdrawalMonth()
    {
        var current = new DateOnly(WithdrawalYear, WithdrawalMonthNumber, 1).AddMonths(1);
        WithdrawalYear = current.Year;
        WithdrawalMonthNumber = current.Month;
    }

    /// <summary>
    /// A null selection sets StaffId to 0 and blanks the labels; the load that follows with id 0
    /// clears the history and totals. The load is not awaited, and its API errors are caught inside
    /// it and shown through ErrorMessage.
    /// </summary>
    partial void OnSelectedStaffChanged(StaffLookupResponseModel? value)
    {
        Advance.StaffId = value?.Id ?? 0;
        SelectedEmployeeName = value?.Name ?? string.Empty;
        SelectedEmployeePosition = value?.Position ?? string.Empty;
        SelectedEmployeeNrc = value?.Nrc ?? string.Empty;
        if (_isInitializingStaffSelection) return;
        _ = LoadSelectedStaffContextAsync(value?.Id ?? 0);
    }

    partial void OnSelectedEmployeeBaseSalaryChanged(decimal value)
    {
        OnPropertyChanged(nameof(SelectedEmployeeBaseSalaryText));
    }

    partial void OnWithdrawalYearChanged(int value)
    {
        SyncWithdrawalMonth();
    }

    partial void OnWithdrawalMonthNumberChanged(int value)
    {
        SyncWithdrawalMonth();
    }

    /// <summary>
    /// For a new advance (Id 0) the remaining balance follows the amount, e.g. typing 500000 sets
    /// both to 500000. For an existing advance, the loaded remaining amount is kept.
    /// </summary>
    partial void OnAdvanceAmountChanged(decimal? value)
    {
        var amount = value ?? 0;
        Advance.AdvanceAmount = amount;
        if (Advance.Id == 0)
        {
            RemainingAmount = amount;
            Advance.RemainingAmount = amount;
        }
        OnPropertyChanged(nameof(RemainingBalance));
        OnPropertyChanged(nameof(AdvanceAmountText));
        OnPropertyChanged(nameof(RemainingAmountText));
    }

    /// <summary>
    /// A null repayment is stored in Advance as 0.
    /// </summary>
    partial void OnMonthlyRepaymentAmountChanged(decimal? value)
    {
        Advance.MonthlyRepaymentAmount = value ?? 0;
        OnPropertyChanged(nameof(MonthlyRepaymentAmountText));
    }

    /// <summary>
    /// A null remaining amount is stored in Advance as 0.
    /// </summary>
    partial void OnRemainingAmountChanged(decimal? value)
    {
        Advance.RemainingAmount = value ?? 0;
        OnPropertyChanged(nameof(RemainingBalance));
        OnPropertyChanged(nameof(RemainingAmountText));
    }

    partial void OnTotalAdvanceAmountChanged(decimal value)
    {
        OnPropertyChanged(nameof(TotalAdvanceAmountText));
    }

    partial void OnTotalMonthlyRepaymentAmountChanged(decimal value)
    {
        OnPropertyChanged(nameof(TotalMonthlyRepaymentAmountText));
    }

    partial void OnTotalRemainingAmountChanged(decimal value)
    {
        OnPropertyChanged(nameof(TotalRemainingAmountText));
    }

    /// <summary>
    /// An id of 0 or less means no staff: it clears the salary, Nrc, history and totals without
    /// calling the API. Otherwise it refreshes the labels from GetStaffById, keeping the lookup
    /// values if that call is unsuccessful, and then reloads the history. Any exception zeroes the
    /// salary, empties the history and totals, and sets ErrorMessage.
    /// </summary>
    private async Task LoadSelectedStaffContextAsync(int staffId)
    {
        if (staffId <= 0)
        {
            SelectedEmployeeNrc = string.Empty;
            SelectedEmployeeBaseSalary = 0;
            // AdvanceHistory is bound to the view, so it is changed on the UI thread.
            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => AdvanceHistory.Clear());
            RecalculateTotals();
            return;
        }

        try
        {
            var staffResponse = await _apiService.GetStaffById(staffId);
            if (staffResponse != null && staffResponse.IsSuccess && staffResponse.Data != null)
            {
                SelectedEmployeeName = staffResponse.Data.Name;
                SelectedEmployeePosition = staffResponse.Data.Position;
                SelectedEmployeeNrc = staffResponse.Data.Nrc;
                SelectedEmployeeBaseSalary = staffResponse.Data.BaseSalary;
            }

            // Load advance history
            await LoadAdvanceHistoryAsync(staffId);
        }
        catch (Exception ex)
        {
            SelectedEmployeeBaseSalary = 0;
            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => AdvanceHistory.Clear());
            RecalculateTotals();
            ErrorMessage = "ဒေတာ ဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    /// <summary>
    /// Replaces the history as a whole on the UI thread, then recomputes the totals. An
    /// unsuccessful or empty response changes nothing, so the rows already shown stay. Exceptions
    /// are not caught here; they reach the caller.
    /// </summary>
    private async Task LoadAdvanceHistoryAsync(int staffId)
    {
        var response = await _apiService.GetStaffSalaryAdvanceByStaffId(staffId);
        if (response != null && response.IsSuccess && response.Data != null)
        {
            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
            {
                AdvanceHistory.Clear();
                foreach (var item in response.Data)
                {
                    AdvanceHistory.Add(item);
                }
            });
            RecalculateTotals();
        }
    }

    /// <summary>
    /// Sums over the current rows, so an empty history gives 0 for all three. A changed total
    /// raises its Text notification through its change handler.
    /// </summary>
    private void RecalculateTotals()
    {
        TotalAdvanceAmount = AdvanceHistory.Sum(x => x.AdvanceAmount);
        TotalMonthlyRepaymentAmount = AdvanceHistory.Sum(x => x.MonthlyRepaymentAmount);
        TotalRemainingAmount = AdvanceHistory.Sum(x => x.RemainingAmount);
    }

    /// <summary>
    /// Joins the pending load if there is one, otherwise starts a new one. Concurrent callers
    /// during one load share the same request. The stored task is cleared once it is complete, so a
    /// later call fetches the list again.
    /// </summary>
    public async Task LoadActiveEmployeesAsync()
    {
        _activeEmployeesLoadTask ??= LoadActiveEmployeesCoreAsync();
        await _activeEmployeesLoadTask;

        if (_activeEmployeesLoadTask.IsCompleted)
        {
            _activeEmployeesLoadTask = null;
        }
    }

    /// <summary>
    /// Replaces ActiveEmployees on the UI thread, then re-selects the staff member whose id is
    /// already in Advance, so an id set before the list arrives still ends up selected. Failures
    /// are reported only through ErrorMessage and leave the list as it was.
    /// </summary>
    private async Task LoadActiveEmployeesCoreAsync()
    {
        try
        {
            var response = await _apiService.GetStaffLookup();
            if (response != null && response.IsSuccess && response.Data != null)
            {
                await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                {
                    ActiveEmployees.Clear();
                    foreach (var emp in response.Data)
                    {
                        ActiveEmployees.Add(emp);
                    }

                    // Try matching if already have staffId loaded
                    SelectCurrentStaff();
                });
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ဝန်ထမ်းစာရင်း ဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    /// <summary>
    /// Opens the form preset to one staff member. The flag stops the SelectedStaff handler from
    /// loading, including for a selection made inside the lookup load. The context is loaded once
    /// at the end, after the flag is cleared. If the id is not in the list, SelectedStaff ends up
    /// null, but the context is still loaded for the given id.
    /// </summary>
    public async Task InitializeForStaffAsync(int staffId)
    {
        _isInitializingStaffSelection = true;
        try
        {
            Advance.StaffId = staffId;
            await LoadActiveEmployeesAsync();
            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
            {
                SelectedStaff = ActiveEmployees.FirstOrDefault(x => x.Id == staffId);
            });
        }
        finally
        {
            _isInitializingStaffSelection = false;
        }

        await LoadSelectedStaffContextAsync(staffId);
    }

    /// <summary>
    /// Does nothing until both a staff id and the lookup list exist. An id missing from the list
    /// sets SelectedStaff to null.
    /// </summary>
    private void SelectCurrentStaff()
    {
        if (Advance.StaffId > 0 && ActiveEmployees.Count > 0)
        {
            SelectedStaff = ActiveEmployees.FirstOrDefault(x => x.Id == Advance.StaffId);
        }
    }

    /// <summary>
    /// For a new, unsettled advance with no positive remaining balance, the remaining balance
    /// becomes the full amount; an advance of 300000 with remaining 0 becomes remaining 300000.
    /// Only Advance is written.
    /// </summary>
    private void NormalizeRemainingAmountForCreate()
    {
        if (Advance.Id == 0 && Advance.RemainingAmount <= 0 && !Advance.IsSettled)
        {
            Advance.RemainingAmount = Advance.AdvanceAmount;
            OnPropertyChanged(nameof(Advance));
        }
    }

    /// <summary>
    /// Command for the single submit button: edit mode changes only the chosen row's monthly
    /// repayment, and create mode posts a new advance.
    /// </summary>
    [RelayCommand]
    private async Task SubmitAdvanceAsync()
    {
        if (IsEditMode)
            await UpdateSelectedHistoryRepaymentAsync();
        else
            await CreateAdvanceAsync();
    }

    /// <summary>
    /// Sends only the row id and the new monthly repayment; no other edited field is sent. It
    /// requires a selected row with a positive id and a repayment above 0. On success it broadcasts
    /// the refresh message, reloads that staff member's history and returns to create mode.
    /// </summary>
    private async Task UpdateSelectedHistoryRepaymentAsync()
    {
        if (SelectedHistoryItem == null || SelectedHistoryItem.Id <= 0)
        {
            ErrorMessage = "ပြင်ဆင်မည့် ကြိုတင်ထုတ်ငွေကို ရွေးချယ်ပါ။";
            return;
        }

        if ((MonthlyRepaymentAmount ?? 0) <= 0)
        {
            ErrorMessage = "လစဉ်ဆပ်ရမည့်ငွေသည် 0 ထက်ကြီးရမည်။";
            return;
        }

        IsSaving = true;
        ErrorMessage = string.Empty;
        try
        {
            var result = await _apiService.StaffSalaryAdvanceUpdateRepayment(
                new StaffSalaryAdvanceRepaymentUpdateRequestModel
                {
                    Id = SelectedHistoryItem.Id,
                    MonthlyRepaymentAmount = MonthlyRepaymentAmount ?? 0
                });

            if (result != null && result.IsSuccess)
            {
                // Sent on the default WeakReferenceMessenger, so any registered recipient can
                // reload its advances.
                WeakReferenceMessenger.Default.Send(new RefreshStaffSalaryAdvancesMessage());
                await LoadAdvanceHistoryAsync(SelectedHistoryItem.StaffId);
                ResetToCreateMode();
            }
            else
            {
                ErrorMessage = result?.Message ?? "လစဉ်ဆပ်ရမည့်ငွေ ပြင်ဆင်ခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ချိတ်ဆက်မှု မအောင်မြင်ပါ: " + ex.Message;
        }
        finally
        {
            IsSaving = false;
        }
    }

    /// <summary>
    /// Posts Advance as it stands after ValidateForm has copied the amounts into it. The reset
    /// afterwards keeps StaffId, so the next advance can be entered for the same person.
    /// </summary>
    [RelayCommand]
    private async Task CreateAdvanceAsync()
    {
        NormalizeRemainingAmountForCreate();
        if (!ValidateForm()) return;

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.StaffSalaryAdvanceCreate(Advance);
            if (result != null && result.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshStaffSalaryAdvancesMessage());
                await LoadAdvanceHistoryAsync(Advance.StaffId);
                ResetToCreateMode();
            }
            else
            {
                ErrorMessage = result?.Message ?? "ကြိုတင်ထုတ်ငွေ သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ချိတ်ဆက်မှု မအောင်မြင်ပါ: " + ex.Message;
        }
        finally
        {
            IsSaving = false;
        }
    }

    /// <summary>
    /// Keeps the staff member, preferring the current selection over the id already in Advance, and
    /// leaves the advance date as it was. If a nullable amount was already null, its handler does
    /// not run, so the direct writes below are what zero Advance.
    /// </summary>
    private void ClearAdvanceEntryFields()
    {
        var staffId = SelectedStaff?.Id ?? Advance.StaffId;
        Advance.Id = 0;
        Advance.StaffId = staffId;
        AdvanceAmount = null;
        MonthlyRepaymentAmount = null;
        RemainingAmount = null;
        Advance.AdvanceAmount = 0;
        Advance.MonthlyRepaymentAmount = 0;
        Advance.RemainingAmount = 0;
        Advance.IsSettled = false;
        Advance.Remark = null;

        OnPropertyChanged(nameof(Advance));
        OnPropertyChanged(nameof(IsCleared));
        OnPropertyChanged(nameof(IsSettled));
        OnPropertyChanged(nameof(CanEditDetails));
    }

    /// <summary>
    /// Copies the row into Advance before setting the UI properties. Because Advance.Id already
    /// holds the row's id when AdvanceAmount is set, the handler keeps the row's remaining amount.
    /// Setting the year and month afterwards resets AdvanceDate to day 1 whenever either differs
    /// from the form's current value.
    /// </summary>
    private void PopulateFormFromHistory(StaffSalaryAdvanceResponseModel historyItem)
    {
        IsEditMode = true;
        ErrorMessage = string.Empty;

        Advance.Id = historyItem.Id;
        Advance.StaffId = historyItem.StaffId;
        Advance.AdvanceAmount = historyItem.AdvanceAmount;
        Advance.MonthlyRepaymentAmount = historyItem.MonthlyRepaymentAmount;
        Advance.RemainingAmount = historyItem.RemainingAmount;
        Advance.AdvanceDate = historyItem.AdvanceDate;
        Advance.IsSettled = historyItem.IsSettled;
        Advance.Remark = historyItem.Remark;

        WithdrawalYear = historyItem.AdvanceDate.Year;
        WithdrawalMonthNumber = historyItem.AdvanceDate.Month;
        AdvanceAmount = historyItem.AdvanceAmount;
        MonthlyRepaymentAmount = historyItem.MonthlyRepaymentAmount;
        RemainingAmount = historyItem.RemainingAmount;

        OnPropertyChanged(nameof(Advance));
        OnPropertyChanged(nameof(AdvanceDateOffset));
        OnPropertyChanged(nameof(IsCleared));
        OnPropertyChanged(nameof(IsSettled));
        OnPropertyChanged(nameof(CanEditDetails));
    }

    /// <summary>
    /// Clears the selection under the guard flag so OnSelectedHistoryItemChanged does not call back
    /// here. It then leaves edit mode and clears the entry fields.
    /// </summary>
    [RelayCommand]
    private void ResetToCreateMode()
    {
        _isResettingHistorySelection = true;
        SelectedHistoryItem = null;
        _isResettingHistorySelection = false;
        IsEditMode = false;
        ClearAdvanceEntryFields();
    }

    /// <summary>
    /// Full update of Advance for the edit window; SettleAdvanceAsync also calls it. On success it
    /// broadcasts the refresh message and closes the window with true.
    /// </summary>
    [RelayCommand]
    private async Task UpdateAdvanceAsync()
    {
        if (!ValidateForm()) return;

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.StaffSalaryAdvanceUpdate(Advance);
            if (result != null && result.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshStaffSalaryAdvancesMessage());
                CloseAction?.Invoke(true);
            }
            else
            {
                ErrorMessage = result?.Message ?? "ကြိုတင်ထုတ်ငွေ ပြင်ဆင်ခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ချိတ်ဆက်မှု မအောင်မြင်ပါ: " + ex.Message;
        }
        finally
        {
            IsSaving = false;
        }
    }

    /// <summary>
    /// Deletes the advance loaded into this form. It needs a positive Id and a confirmed dialog,
    /// and closes the window with true on success.
    /// </summary>
    [RelayCommand]
    private async Task DeleteAdvanceAsync()
    {
        if (Advance.Id <= 0)
        {
            ErrorMessage = "ကြိုတင်ထုတ်ငွေ အမှတ်စဉ် မတွေ့ပါ။";
            return;
        }

        var isConfirmed = await _dialogService.ConfirmDeleteAsync("ကြိုတင်ထုတ်ငွေ");
        if (!isConfirmed) return;

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.StaffSalaryAdvanceDelete(Advance.Id);
            if (result != null && result.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshStaffSalaryAdvancesMessage());
                CloseAction?.Invoke(true);
            }
            else
            {
                ErrorMessage = result?.Message ?? "ကြိုတင်ထုတ်ငွေ ဖျက်ခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ချိတ်ဆက်မှု မအောင်မြင်ပါ: " + ex.Message;
        }
        finally
        {
            IsSaving = false;
        }
    }

    /// <summary>
    /// A null argument is ignored, so this command can select a row but never clears the selection.
    /// </summary>
    [RelayCommand]
    private void SelectHistoryItem(StaffSalaryAdvanceResponseModel? historyItem)
    {
        if (historyItem == null)
        {
            return;
        }
        SelectedHistoryItem = historyItem;
    }

    /// <summary>
    /// A double-tapped history row opens the edit window on that advance, loaded by its id, where
    /// it can be marked cleared and updated or settled. The history reloads when it closes.
    /// </summary>
    [RelayCommand]
    private async Task OpenEditAdvanceAsync(StaffSalaryAdvanceResponseModel? historyItem)
    {
        if (historyItem == null) return;

        // A separate view model instance loads the advance by id, so the row object in this list
        // is not edited in place.
        var editViewModel = new StaffSalaryAdvanceFormViewModel();
        await editViewModel.LoadAdvanceDataAsync(historyItem.Id);
        var editView = new StaffSalaryAdvanceEditView { DataContext = editViewModel };
        // Completes on the window's Closed event, so the code below waits for the close whether
        // the window was shown modal or modeless.
        var closed = new TaskCompletionSource();
        editView.Closed += (_, _) => closed.TrySetResult();
        // Parented to the active window (this advance window) as DialogService parents its
        // dialogs; with no desktop lifetime the window opens modeless.
        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            _ = editView.ShowDialog(desktop.Windows.FirstOrDefault(w => w.IsActive) ?? desktop.MainWindow!);
        else
            editView.Show();
        await closed.Task;

        // Runs after every close, cancel included. An exception from this reload is not caught in
        // this method.
        await LoadAdvanceHistoryAsync(historyItem.StaffId);
        ResetToCreateMode();
    }

    /// <summary>
    /// Null means deselection and returns the form to create mode; a row fills the form and enters
    /// edit mode.
    /// </summary>
    partial void OnSelectedHistoryItemChanged(StaffSalaryAdvanceResponseModel? value)
    {
        if (_isResettingHistorySelection)
            return;

        if (value == null)
        {
            ResetToCreateMode();
            return;
        }

        PopulateFormFromHistory(value);
    }

    partial void OnIsEditModeChanged(bool value)
    {
        OnPropertyChanged(nameof(IsCreateMode));
        OnPropertyChanged(nameof(SubmitButtonText));
    }

    /// <summary>
    /// Deletes a history row after confirmation and reloads that staff member's history. It resets
    /// the form only when the deleted row's id matches the row being edited.
    /// </summary>
    [RelayCommand]
    private async Task DeleteHistoryAdvanceAsync(StaffSalaryAdvanceResponseModel? selectedAdvance)
    {
        if (selectedAdvance == null) return;

        var isConfirmed = await _dialogService.ConfirmDeleteAsync("ကြိုတင်ထုတ်ငွေ");
        if (!isConfirmed) return;

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.StaffSalaryAdvanceDelete(selectedAdvance.Id);
            if (result != null && result.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshStaffSalaryAdvancesMessage());
                await LoadAdvanceHistoryAsync(selectedAdvance.StaffId);

                if (SelectedHistoryItem?.Id == selectedAdvance.Id)
                    ResetToCreateMode();
            }
            else
            {
                ErrorMessage = result?.Message ?? "ကြိုတင်ထုတ်ငွေ ဖျက်ခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ချိတ်ဆက်မှု မအောင်မြင်ပါ: " + ex.Message;
        }
        finally
        {
            IsSaving = false;
        }
    }

    /// <summary>
    /// Fills the edit window from GetStaffSalaryAdvanceById. Mapster's Adapt copies the response
    /// into the existing Advance instance. Because Id is set before AdvanceAmount, the handler
    /// keeps the loaded remaining amount. SelectCurrentStaff picks the staff member if the lookup
    /// list has already arrived; otherwise the lookup load selects them when it finishes.
    /// </summary>
    public async Task LoadAdvanceDataAsync(int advanceId)
    {
        try
        {
            var response = await _apiService.GetStaffSalaryAdvanceById(advanceId);
            if (response != null && response.IsSuccess && response.Data != null)
            {
                response.Data.Adapt(Advance);
                WithdrawalYear = Advance.AdvanceDate.Year;
                WithdrawalMonthNumber = Advance.AdvanceDate.Month;
                SelectCurrentStaff();
                AdvanceAmount = Advance.AdvanceAmount;
                MonthlyRepaymentAmount = Advance.MonthlyRepaymentAmount;
                RemainingAmount = Advance.RemainingAmount;
                OnPropertyChanged(nameof(AdvanceDateOffset));
                OnPropertyChanged(nameof(IsCleared));
                OnPropertyChanged(nameof(IsSettled));
                OnPropertyChanged(nameof(CanEditDetails));
            }
            else
            {
                ErrorMessage = response?.Message ?? "ကြိုတင်ထုတ်ငွေ အချက်အလက် မတွေ့ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ဒေတာ ဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    /// <summary>
    /// Copies the UI amounts into Advance, with a null remaining amount defaulting to the advance
    /// amount. It then runs DataAnnotations validation over all properties and requires a positive
    /// staff id.
    /// </summary>
    private bool ValidateForm()
    {
        Advance.AdvanceAmount = AdvanceAmount ?? 0;
        Advance.MonthlyRepaymentAmount = MonthlyRepaymentAmount ?? 0;
        Advance.RemainingAmount = RemainingAmount ?? Advance.AdvanceAmount;

        var context = new System.ComponentModel.DataAnnotations.ValidationContext(Advance);
        var results = new System.Collections.Generic.List<System.ComponentModel.DataAnnotations.ValidationResult>();

        if (!System.ComponentModel.DataAnnotations.Validator.TryValidateObject(Advance, context, results, true) ||
            Advance.StaffId <= 0)
        {
            ErrorMessage = "ဝန်ထမ်း ရွေးချယ်ပြီး လိုအပ်သော အချက်အလက်များကို ဖြည့်သွင်းပါ။";
            return false;
        }

        // An advance of 100000 with remaining 120000 fails here; remaining 100000 passes.
        if (Advance.RemainingAmount > Advance.AdvanceAmount)
        {
            ErrorMessage = "ကျန်ငွေသည် ကြိုတင် ထုတ်ယူငွေထက် မများရပါ။";
            return false;
        }

        return true;
    }

    [RelayCommand]
    private void Cancel()
    {
        CloseAction?.Invoke(false);
    }

    /// <summary>
    /// Marks the advance settled with zero remaining. An existing advance (Id above 0) is saved at
    /// once through UpdateAdvanceAsync, which closes the window on success. For a new advance only
    /// the form changes.
    /// </summary>
    [RelayCommand]
    private async Task SettleAdvanceAsync()
    {
        RemainingAmount = 0;
        Advance.RemainingAmount = 0;
        Advance.IsSettled = true;
        OnPropertyChanged(nameof(Advance));

        if (Advance.Id > 0)
        {
            await UpdateAdvanceAsync();
        }
    }
}
