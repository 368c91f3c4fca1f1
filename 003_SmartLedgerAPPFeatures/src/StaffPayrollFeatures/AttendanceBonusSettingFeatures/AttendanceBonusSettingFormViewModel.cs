/*
 * Backs the dialog that creates, updates or deletes one attendance-bonus rule. The view binds to
 * the Setting request model through two wrappers: EffectiveMonth, stepped a month at a time and
 * copied into Setting on each change, and AllowedAbsentDaysValue for the decimal NumericUpDown.
 * Create, update and delete all run through SaveAsync. On success it broadcasts a refresh message
 * and calls CloseAction; any failure stays in the dialog as ErrorMessage. To edit an existing
 * rule, LoadSettingDataAsync must be awaited to fill Setting before the user saves.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;

/// <summary>Create, change or delete one attendance-bonus rule, effective from a month.</summary>
public partial class AttendanceBonusSettingFormViewModel : ViewModelBase
{
    private readonly ApiService _apiService;
    private readonly IDialogService _dialogService;

    public AttendanceBonusSettingRequestModel Setting { get; } = new();

    [ObservableProperty] private string _errorMessage = string.Empty;
    [ObservableProperty] private bool _isSaving;

    /// <summary>
    /// Always the first day of a month; starts at the current month.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EffectiveMonthLabel))]
    private DateOnly _effectiveMonth = new(DateTime.Today.Year, DateTime.Today.Month, 1);

    /// <summary>
    /// Invariant culture keeps the English month name, uppercased and followed by the four-digit
    /// year, such as "MARCH" and the year.
    /// </summary>
    public string EffectiveMonthLabel =>
        EffectiveMonth.ToString("MMMM yyyy", CultureInfo.InvariantCulture).ToUpperInvariant();

    /// <summary>The NumericUpDown's value, kept in step with Setting.AllowedAbsentDays.</summary>
    public decimal? AllowedAbsentDaysValue
    {
        get => Setting.AllowedAbsentDays;
        set
        {
            // A null, which is a cleared box, stores 0; the cast truncates any fraction, so 2.7
            // stores 2.
            Setting.AllowedAbsentDays = (int)(value ?? 0);
            // Raised here because the setter writes through to Setting rather than to a generated
            // field.
            OnPropertyChanged();
        }
    }

    public Action? CloseAction { get; set; }

    public AttendanceBonusSettingFormViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _dialogService = App.Current.Services.GetRequiredService<IDialogService>();
        // Seeds Setting with the default month, since the change handler runs only on later
        // assignments, not on the field initializer.
        Setting.EffectiveMonth = EffectiveMonth;
    }

    partial void OnEffectiveMonthChanged(DateOnly value) => Setting.EffectiveMonth = value;

    public async Task LoadSettingDataAsync(int id)
    {
        try
        {
            var response = await _apiService.GetAttendanceBonusSettingById(id);
            if (response is { IsSuccess: true, Data: not null })
            {
                var rule = response.Data;
                Setting.Id = rule.Id;
                Setting.AllowedAbsentDays = rule.AllowedAbsentDays;
                // The stored decimal comes back with its column's scale; dividing drops the trailing zeros.
                Setting.BonusAmount = rule.BonusAmount / 1.000000000000000000000000000000000m;
                Setting.Remark = rule.Remark;
                // Normalised to day 1; assigning it also copies the month into Setting through
                // OnEffectiveMonthChanged.
                EffectiveMonth = new DateOnly(rule.EffectiveMonth.Year, rule.EffectiveMonth.Month, 1);
                // The Setting object is not replaced, so this notification tells bindings to read
                // again the values written into it.
                OnPropertyChanged(nameof(Setting));
                OnPropertyChanged(nameof(AllowedAbsentDaysValue));
            }
            else
            {
                // Covers a failed reply or one without data; with no server message the not-found
                // text is shown.
                ErrorMessage = response?.Message ?? "စည်းမျဉ်း မတွေ့ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    [RelayCommand]
    private void PreviousEffectiveMonth() => EffectiveMonth = EffectiveMonth.AddMonths(-1);

    [RelayCommand]
    private void NextEffectiveMonth() => EffectiveMonth = EffectiveMonth.AddMonths(1);

    [RelayCommand]
    private Task CreateSettingAsync() => SaveAsync(() => _apiService.AttendanceBonusSettingCreate(Setting));

    [RelayCommand]
    private Task UpdateSettingAsync() => SaveAsync(() => _apiService.AttendanceBonusSettingUpdate(Setting));

    [RelayCommand]
    private async Task DeleteSettingAsync()
    {
        // A rule never saved has no positive Id, so there is nothing to delete.
        if (Setting.Id <= 0) return;
        if (!await _dialogService.ConfirmDeleteAsync("စည်းမျဉ်း")) return;
        // Deletion skips the amount check, since the amount does not matter for removing a rule.
        await SaveAsync(() => _apiService.AttendanceBonusSettingDelete(Setting.Id), validate: false);
    }

    private async Task SaveAsync(Func<Task<Result<AttendanceBonusSettingResponseModel>>> call, bool validate = true)
    {
        ErrorMessage = string.Empty;
        // Only the amount is checked here; zero or a negative amount stops before any API call.
        if (validate && Setting.BonusAmount <= 0)
        {
            ErrorMessage = "ရက်မှန်ကြေးပမာဏသည် ၀ ထက် ကြီးရပါမည်။";
            return;
        }

        // IsSaving stays true for the whole call and is reset in finally, even when the call
        // throws.
        IsSaving = true;
        try
        {
            var response = await call();
            if (response is { IsSuccess: true })
            {
                // Broadcast through the shared messenger so any registered recipient can reload;
                // the message carries no data.
                WeakReferenceMessenger.Default.Send(new RefreshAttendanceBonusSettingsMessage());
                // Without a CloseAction the dialog simply stays open.
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = response?.Message ?? "သိမ်းဆည်း၍မရပါ။";
            }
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

    /// <summary>
    /// Closes without saving; values already written into Setting are not undone.
    /// </summary>
    [RelayCommand]
    private void Cancel() => CloseAction?.Invoke();
}
