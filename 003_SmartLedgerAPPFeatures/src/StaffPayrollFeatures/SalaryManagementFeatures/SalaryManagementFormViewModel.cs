/*
 * Records a new salary and position for one staff member from a chosen month by creating a
 * job-history record through the API. The constructor starts loading the staff lookup without
 * awaiting it, and choosing a staff member copies that member's position into the editable
 * position box. SaveAsync checks the selection and the amount. On success it sets Saved and calls
 * CloseAction, which the window supplies; on failure the message stays in ErrorMessage and the
 * dialog stays open.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Features.StaffPayrollFeatures.StaffFeatures;
using Domain.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.SalaryManagementFeatures;

/// <summary>Sets a salary for a chosen staff member from a chosen month (a new job-history record).</summary>
public partial class SalaryManagementFormViewModel : ViewModelBase
{
    private readonly ApiService _apiService;

    public ObservableCollection<StaffLookupResponseModel> StaffOptions { get; } = new();

    [ObservableProperty] private StaffLookupResponseModel? _selectedStaff;
    [ObservableProperty] private string _positionInput = string.Empty;
    [ObservableProperty] private string _salaryInput = string.Empty;
    [ObservableProperty] private string? _reasonInput;
    [ObservableProperty] private string _errorMessage = string.Empty;
    [ObservableProperty] private bool _isSaving;

    /// <summary>
    /// It starts on the first of the current month, and the month buttons step it with AddMonths,
    /// which keeps day 1. Each change also raises a change notice for EffectiveMonthLabel.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EffectiveMonthLabel))]
    private DateOnly _effectiveMonth = new(DateTime.Today.Year, DateTime.Today.Month, 1);

    /// <summary>
    /// Example: a March month shows as "MARCH" followed by the four-digit year, because the
    /// invariant culture gives English month names.
    /// </summary>
    public string EffectiveMonthLabel =>
        EffectiveMonth.ToString("MMMM yyyy", CultureInfo.InvariantCulture).ToUpperInvariant();

    /// <summary>True once a salary was saved; the list reads it after the dialog closes.</summary>
    public bool Saved { get; private set; }

    public Action? CloseAction { get; set; }

    public SalaryManagementFormViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        // The form shows at once and StaffOptions fills when the lookup returns. LoadAsync catches
        // its own exceptions, so the discarded task does not fault.
        _ = LoadAsync();
    }

    public async Task LoadAsync()
    {
        try
        {
            var response = await _apiService.GetStaffLookup();
            // The list is cleared before the success check, so a failed reload leaves it empty
            // rather than showing the old entries.
            StaffOptions.Clear();
            if (response is { IsSuccess: true, Data: not null })
            {
                foreach (var staff in response.Data)
                    StaffOptions.Add(staff);
            }
            else
            {
                ErrorMessage = response?.Message ?? "ဝန်ထမ်းစာရင်း ရယူခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    partial void OnSelectedStaffChanged(StaffLookupResponseModel? value)
    {
        // This runs on every selection change; clearing the selection also empties the position
        // box.
        PositionInput = value?.Position ?? string.Empty;
    }

    [RelayCommand]
    private void PreviousEffectiveMonth() => EffectiveMonth = EffectiveMonth.AddMonths(-1);

    [RelayCommand]
    private void NextEffectiveMonth() => EffectiveMonth = EffectiveMonth.AddMonths(1);

    [RelayCommand]
    private async Task SaveAsync()
    {
        ErrorMessage = string.Empty;

        if (SelectedStaff is null)
        {
            ErrorMessage = "ဝန်ထမ်း ရွေးချယ်ရန် လိုအပ်ပါသည်";
            return;
        }

        // Commas are stripped and the invariant culture is used, so "1,500,000" parses as 1500000.
        // Unparsable text, zero and negative amounts are all rejected, and a null box fails the
        // parse.
        if (!decimal.TryParse(SalaryInput?.Replace(",", ""), NumberStyles.Number, CultureInfo.InvariantCulture, out var salary) || salary <= 0)
        {
            ErrorMessage = "လစာ ထည့်သွင်းရန် လိုအပ်ပါသည်။";
            return;
        }

        // IsSaving stays true across the await and is reset in finally on every path.
        IsSaving = true;
        try
        {
            // The position is sent trimmed, and a blank reason goes out as null rather than as an
            // empty string.
            var response = await _apiService.StaffJobHistoryCreate(new StaffJobHistoryRequestModel
            {
                StaffId = SelectedStaff.Id,
                Position = PositionInput.Trim(),
                BaseSalary = salary,
                EffectiveStartDate = EffectiveMonth,
                ChangeReason = string.IsNullOrWhiteSpace(ReasonInput) ? null : ReasonInput.Trim()
            });

            if (response?.IsSuccess == true)
            {
                Saved = true;
                CloseAction?.Invoke();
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
    private void Cancel() => CloseAction?.Invoke();
}
