/*
 * Backs a dialog that shows one staff member's salary history and lets the user either correct an
 * existing record in place or add a new salary record that starts in a chosen month. LoadAsync
 * fetches the history through ApiService, sorts it newest first and selects the current record,
 * which the summary properties all read. StartCorrect and StartChange fill the editor inputs and
 * set Mode, and SaveAsync then sends a correct or a create request depending on Mode and reloads
 * on success. Raise helpers re-announce the computed properties and refresh the month stepper
 * commands when mode, selection, salary input or month change.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;
using SmartLedgerAPP.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using Shared.Models;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.SalaryManagementFeatures;

public partial class SalaryDetailDialogViewModel : ViewModelBase
{
    /// <summary>
    /// None means the editor is closed, Correct rewrites the selected record keeping its dates, and
    /// Change creates a new record starting at EffectiveMonth.
    /// </summary>
    public enum EditorMode
    {
        None,
        Correct,
        Change
    }

    private readonly ApiService _apiService;
    /// <summary>
    /// Supplies the staff id for requests, the code, name and NRC for the header, and a fallback
    /// position when there is no history.
    /// </summary>
    private readonly StaffJobHistoryStaffSummaryResponseModel _staff;

    /// <summary>
    /// မှတ်တမ်း အားလုံး (လပြောင်းခြင်း အားလုံး) — အသစ် → အဟောင်း။
    /// </summary>
    public ObservableCollection<StaffJobHistoryResponseModel> History { get; } = new();

    /// <summary>
    /// In Correct mode a new selection refills the editor inputs through OnSelectedHistoryChanged;
    /// in other modes it only changes the highlighted row.
    /// </summary>
    [ObservableProperty]
    private StaffJobHistoryResponseModel? _selectedHistory;

    [ObservableProperty]
    private EditorMode _mode;

    [ObservableProperty]
    private string _positionInput = string.Empty;

    [ObservableProperty]
    private string _salaryInput = string.Empty;

    [ObservableProperty]
    private string? _reasonInput;

    /// <summary>
    /// Always a first-of-month date; the stepper commands move it a whole month at a time.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(PreviousEffectiveMonthCommand))]
    [NotifyCanExecuteChangedFor(nameof(NextEffectiveMonthCommand))]
    private DateOnly _effectiveMonth = FirstOfMonth(DateOnly.FromDateTime(DateTime.Today));

    /// <summary>
    /// Lower bound for stepping back, set only by StartChange to the month after the current
    /// record's start, or to DateOnly.MinValue when there is no history.
    /// </summary>
    private DateOnly _minEffectiveMonth = DateOnly.MinValue;

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    [ObservableProperty]
    private bool _isSaving;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private bool _isHistoryEmpty;

    [ObservableProperty]
    private string _historyEmptyMessage = "မှတ်တမ်း မရှိသေးပါ။";

    public SalaryDetailDialogViewModel(StaffJobHistoryStaffSummaryResponseModel staff)
    {
        // GetRequiredService throws if ApiService is not registered; History stays empty until
        // LoadAsync is called.
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _staff = staff;
    }

    /// <summary>
    /// Dialog ပိတ်ဆိုင်း Action — View (Window) မှ တင်ပေးမည်။
    /// </summary>
    public Action? CloseAction { get; set; }

    /// <summary>
    /// သိမ်းဆည်းမှု အောင်မြင်ခဲ့လျှင် True (`ShowDialog` ၏ ရလဒ်ဖြစ်)။
    /// </summary>
    public bool Saved { get; private set; }

    public string StaffTitle => $"{_staff.StaffCode} - {_staff.StaffName}";

    /// <summary>
    /// အမြင့် ၁ဆင့် ပိုရှင်းလင်းစေရန် — ရာထူး   NRC ကို Dot ခံပြီး ခွဲပြထားသည်။
    /// </summary>
    public string StaffSubtitle => string.Join("  ·  ",
        new[] { CurrentRecord?.Position, _staff.Nrc }.Where(x => !string.IsNullOrWhiteSpace(x)));

    /// <summary>
    /// ယခု ထင်ရှားသော လစာ အကြောင်း မှတ်တမ်း (လက်ရှိ)။
    /// </summary>
    private StaffJobHistoryResponseModel? CurrentRecord =>
        History.FirstOrDefault(x => x.IsCurrent) ?? History.FirstOrDefault();

    /// <summary>
    /// False for a missing record and for a zero or negative base salary.
    /// </summary>
    public bool IsSalarySet => CurrentRecord is { BaseSalary: > 0 };

    public bool IsSalaryNotSet => !IsSalarySet;

    public string CurrentSalaryText => IsSalarySet
        ? $"{CurrentRecord!.BaseSalary:N0} MMK"
        : "လစာ မသတ်မှတ်ရသေး";

    public string CurrentSinceText =>
        CurrentRecord != null ? $"{MonthLabel(CurrentRecord.EffectiveStartDate)} မှ စတင်" : string.Empty;

    /// <summary>
    /// လစာ ပြောင်းမည့် လ — ပြောင်းလဲမည် ချက်ချင်း ရှင်းလင်းစွာ သိနိုင်ရန်။
    /// </summary>
    public string EffectiveMonthLabel => MonthLabel(EffectiveMonth).ToUpperInvariant();

    /// <summary>
    /// Shown only in Change mode with a positive parsed salary. With EffectiveMonth in May and a
    /// current salary of 500,000, it states the new amount from May and 500,000 up to April, the
    /// month before.
    /// </summary>
    public string ChangePreview
    {
        get
        {
            var salary = ParseSalary(SalaryInput);
            if (Mode != EditorMode.Change || salary <= 0) return string.Empty;

            var effectivePhrase = $"{MonthLabel(EffectiveMonth)} မှ စ၍ {salary:N0} MMK ဖြစ်ပါမည်။";
            var current = CurrentRecord;
            if (current is not { IsCurrent: true, BaseSalary: > 0 }) return effectivePhrase;

            var closesMonth = EffectiveMonth.AddMonths(-1);
            return $"{effectivePhrase}  {MonthLabel(closesMonth)} အထိ {current.BaseSalary:N0} MMK။";
        }
    }

    public bool IsEditorOpen => Mode != EditorMode.None;

    public bool IsChangeMode => Mode == EditorMode.Change;

    public bool IsCorrectMode => Mode == EditorMode.Correct;

    public string EditorTitle => Mode switch
    {
        EditorMode.Correct => IsSalarySet || (SelectedHistory?.IsCurrent != true)
            ? $"မှတ်တမ်း ပြင်ဆင်ခြင်း  ·  {SelectedHistory?.PeriodDisplay}"
            : "လစာ သတ်မှတ်ခြင်း",
        EditorMode.Change => "လစာ ပြောင်းလဲခြင်း",
        _ => string.Empty
    };

    public string EditorHint => Mode switch
    {
        EditorMode.Correct => "ရွေးထားသော မှတ်တမ်းကို တိုက်ရိုက် ပြင်ဆင်ပါမည်။ လ မပြောင်းပါ၊ မှတ်တမ်းအသစ် မထည့်ပါ။ ထုတ်ပေးပြီးသော လစာများ မပြောင်းလဲပါ။",
        EditorMode.Change => CurrentRecord == null
            ? "ရွေးထားသော လမှ စတင်၍ လစာ မှတ်တမ်းအသစ် ထည့်ပါမည်။ လစာကို လအလိုက် သတ်မှတ်ပါသည်။"
            : $"လက်ရှိ လစာ ({CurrentRecord.SalaryDisplay}) ကို ရွေးထားသော လ၏ ယခင်လ ကုန်တွင် ပိတ်ပြီး မှတ်တမ်းအသစ် ထည့်ပါမည်။ ယခုလ လစာ မှားနေပါက ‘ပြင်ဆင်မည်’ ကို သုံးပါ။",
        _ => string.Empty
    };

    public string SaveButtonText => Mode == EditorMode.Change ? "ပြောင်းလဲမည်" : "သိမ်းမည်";

    /// <summary>
    /// Failures do not throw: the message goes to ErrorMessage and the selection and summary are
    /// still refreshed afterwards.
    /// </summary>
    public async Task LoadAsync()
    {
        var loadFailed = false;

        try
        {
            IsLoading = true;

            // Requests only the first page, with at most 500 rows.
            var response = await _apiService.StaffJobHistoryListPaginated(new StaffJobHistoryListRequestModel
            {
                StaffId = _staff.StaffId,
                PageSetting = new PageSettingModel { PageNo = 1, PageSize = 500 }
            });

            // Cleared only after the call returns, so if the request throws, the previous rows
            // stay in place.
            History.Clear();
            if (response?.IsSuccess == true && response.Data?.DataList != null)
            {
                foreach (var item in response.Data.DataList.OrderByDescending(x => x.EffectiveStartDate))
                {
                    History.Add(item);
                }
            }
            else
            {
                ErrorMessage = response?.Message ?? "လစာ မှတ်တမ်း ရယူခြင်း မအောင်မြင်ပါ။";
                loadFailed = true;
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
            loadFailed = true;
        }
        finally
        {
            IsLoading = false;
            HistoryEmptyMessage = Reusable.DataList.ListStateMessages.For(loadFailed, null);
            IsHistoryEmpty = History.Count == 0;
        }

        // After a save, Mode is already None, so this selection does not refill the editor.
        SelectedHistory = CurrentRecord;
        RaiseSummaryChanged();
    }

    [RelayCommand]
    private void StartCorrect()
    {
        // With nothing to correct, the first salary is entered as a new record instead.
        if (History.Count == 0)
        {
            StartChange();
            return;
        }

        // Mode is still not Correct here, so the change handler does not fill the inputs and
        // FillFrom is called explicitly.
        SelectedHistory ??= CurrentRecord;
        FillFrom(SelectedHistory);
        ErrorMessage = string.Empty;
        Mode = EditorMode.Correct;
    }

    private bool CanGoToPreviousEffectiveMonth()
    {
        // Mode has no NotifyCanExecuteChangedFor; OnModeChanged reaches RaiseMonthStepperChanged,
        // which re-evaluates this condition.
        return Mode == EditorMode.Change && EffectiveMonth > _minEffectiveMonth;
    }

    private bool CanGoToNextEffectiveMonth()
    {
        return Mode == EditorMode.Change;
    }

    [RelayCommand(CanExecute = nameof(CanGoToPreviousEffectiveMonth))]
    private void PreviousEffectiveMonth() => EffectiveMonth = EffectiveMonth.AddMonths(-1);

    [RelayCommand(CanExecute = nameof(CanGoToNextEffectiveMonth))]
    private void NextEffectiveMonth() => EffectiveMonth = EffectiveMonth.AddMonths(1);

    [RelayCommand]
    private void StartChange()
    {
        var current = CurrentRecord;
        var thisMonth = FirstOfMonth(DateOnly.FromDateTime(DateTime.Today));

        PositionInput = current?.Position ?? _staff.Position;
        // Prefills the salary only when a current record has a positive amount, written with
        // invariant culture so ParseSalary reads it back.
        SalaryInput = current is { IsCurrent: true, BaseSalary: > 0 }
            ? current.BaseSalary.ToString("0.##", CultureInfo.InvariantCulture)
            : string.Empty;
        ReasonInput = null;

        // If today falls in March and the current record began in June, the minimum is July; the
        // candidate, April, is earlier, so EffectiveMonth becomes July.
        _minEffectiveMonth = current == null
            ? DateOnly.MinValue
            : FirstOfMonth(current.EffectiveStartDate).AddMonths(1);
        var candidateMonth = thisMonth.AddMonths(1);

        ErrorMessage = string.Empty;
        // Set after _minEffectiveMonth so the stepper notifications raised by the mode change
        // already see the new bound.
        Mode = EditorMode.Change;

        EffectiveMonth = candidateMonth >= _minEffectiveMonth ? candidateMonth : _minEffectiveMonth;
        // Needed because the generated setter raises nothing when EffectiveMonth already held the
        // same value.
        RaiseMonthStepperChanged();
    }

    [RelayCommand]
    private void CancelEdit()
    {
        ErrorMessage = string.Empty;
        Mode = EditorMode.None;
    }

    [RelayCommand]
    private async Task SaveAsync()
    {
        // UI layer တွင်သာ မှန်ကန်မှု အတည်ပြုခြင်း (business logic ဆင်းသက်ခြင်း မပြုပါ)
        var salary = ParseSalary(SalaryInput);
        // Checked before IsSaving is set, so an empty, unparsable or non-positive salary never
        // shows a saving state.
        if (salary <= 0)
        {
            ErrorMessage = "လစာ ထည့်သွင်းရန် လိုအပ်ပါသည်။";
            return;
        }

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            Shared.Result<StaffJobHistoryResponseModel>? response;

            if (Mode == EditorMode.Correct)
            {
                // This return and the one below still pass through finally, which resets IsSaving.
                if (SelectedHistory == null)
                {
                    ErrorMessage = "ပြင်ဆင်မည့် မှတ်တမ်း ရွေးချယ်ပါ။";
                    return;
                }

                // The selected record's own start and end dates are sent back unchanged; only
                // position, salary and reason come from the inputs.
                response = await _apiService.StaffJobHistoryCorrect(new StaffJobHistoryRequestModel
                {
                    Id = SelectedHistory.Id,
                    StaffId = SelectedHistory.StaffId,
                    Position = PositionInput.Trim(),
                    BaseSalary = salary,
                    EffectiveStartDate = SelectedHistory.EffectiveStartDate,
                    EffectiveEndDate = SelectedHistory.EffectiveEndDate,
                    ChangeReason = ReasonInput
                });
            }
            else
            {
                var current = CurrentRecord;
                // Blocks a new record that repeats the current salary and position exactly;
                // positions are compared trimmed and case-sensitively.
                if (current is { IsCurrent: true } && current.BaseSalary == salary
                    && string.Equals(current.Position.Trim(), PositionInput.Trim(), StringComparison.Ordinal))
                {
                    ErrorMessage = "လစာ နှင့် ရာထူး သည် လက်ရှိ အတိုင်း ဖြစ်နေပါသည်။ ပြောင်းလဲလိုသော တန်ဖိုးကို ထည့်ပါ။";
                    return;
                }

                response = await _apiService.StaffJobHistoryCreate(new StaffJobHistoryRequestModel
                {
                    StaffId = _staff.StaffId,
                    Position = PositionInput.Trim(),
                    BaseSalary = salary,
                    EffectiveStartDate = EffectiveMonth,
                    ChangeReason = ReasonInput
                });
            }

            // Mode is closed before reloading so the reload's selection change leaves the cleared
            // editor alone; Saved lets the window report success.
            if (response?.IsSuccess == true)
            {
                Saved = true;
                Mode = EditorMode.None;
                await LoadAsync();
                return;
            }

            ErrorMessage = response?.Message ?? "လစာ သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
        }
        catch (Exception ex)
        {
            ErrorMessage = "လိုင်းချိတ်ဆက်မှု ချို့ယွင်းချက်: " + ex.Message;
        }
        finally
        {
            IsSaving = false;
        }
    }

    [RelayCommand]
    private void Close()
    {
        CloseAction?.Invoke();
    }

    partial void OnSelectedHistoryChanged(StaffJobHistoryResponseModel? value)
    {
        // ရွေးချယ်ထားသော မှတ်တမ်း ပြောင်းသောအခါ — ပြင်ဆင်မ စာရင်း အတွင်းသာ ရွေးချယ်စေရန်
        if (Mode != EditorMode.Correct) return;

        // Keeps the editor in step with the row the user picks while correcting.
        FillFrom(value);
        RaiseEditorChanged();
    }

    partial void OnModeChanged(EditorMode value) => RaiseEditorChanged();

    partial void OnSalaryInputChanged(string value) => OnPropertyChanged(nameof(ChangePreview));

    partial void OnEffectiveMonthChanged(DateOnly value)
    {
        OnPropertyChanged(nameof(EffectiveMonthLabel));
        OnPropertyChanged(nameof(ChangePreview));
    }

    /// <summary>
    /// A null record clears the inputs but leaves EffectiveMonth unchanged.
    /// </summary>
    private void FillFrom(StaffJobHistoryResponseModel? record)
    {
        PositionInput = record?.Position ?? string.Empty;
        SalaryInput = record != null && record.BaseSalary > 0
            ? record.BaseSalary.ToString("0.##", CultureInfo.InvariantCulture)
            : string.Empty;
        ReasonInput = record?.ChangeReason;
        if (record != null)
        {
            // In Correct mode this month is for display only, since both stepper commands need
            // Change mode.
            EffectiveMonth = FirstOfMonth(record.EffectiveStartDate);
        }

        RaiseMonthStepperChanged();
    }

    private static DateOnly FirstOfMonth(DateOnly date) => new(date.Year, date.Month, 1);

    /// <summary>
    /// Invariant culture gives an English month name and four-digit year whatever the machine's
    /// locale.
    /// </summary>
    private static string MonthLabel(DateOnly date) => date.ToString("MMMM yyyy", CultureInfo.InvariantCulture);

    private void RaiseMonthStepperChanged()
    {
        OnPropertyChanged(nameof(EffectiveMonthLabel));
        OnPropertyChanged(nameof(ChangePreview));
        PreviousEffectiveMonthCommand.NotifyCanExecuteChanged();
        NextEffectiveMonthCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Commas are stripped before parsing, so "1,250,000" gives 1250000; null, blank or unparsable
    /// text gives 0, which every caller treats as no salary.
    /// </summary>
    private static decimal ParseSalary(string? value)
    {
        return decimal.TryParse(
            (value ?? string.Empty).Replace(",", string.Empty).Trim(),
            NumberStyles.Number,
            CultureInfo.InvariantCulture,
            out var amount)
            ? amount
            : 0;
    }

    /// <summary>
    /// Called after each load because these properties all depend on CurrentRecord, which changes
    /// only when History is refilled.
    /// </summary>
    private void RaiseSummaryChanged()
    {
        OnPropertyChanged(nameof(StaffSubtitle));
        OnPropertyChanged(nameof(IsSalarySet));
        OnPropertyChanged(nameof(IsSalaryNotSet));
        OnPropertyChanged(nameof(CurrentSalaryText));
        OnPropertyChanged(nameof(CurrentSinceText));
        RaiseEditorChanged();
    }

    /// <summary>
    /// Ends with the stepper refresh, so any mode change also re-evaluates both month commands.
    /// </summary>
    private void RaiseEditorChanged()
    {
        OnPropertyChanged(nameof(IsEditorOpen));
        OnPropertyChanged(nameof(IsChangeMode));
        OnPropertyChanged(nameof(IsCorrectMode));
        OnPropertyChanged(nameof(EditorTitle));
        OnPropertyChanged(nameof(EditorHint));
        OnPropertyChanged(nameof(SaveButtonText));
        RaiseMonthStepperChanged();
    }
}
