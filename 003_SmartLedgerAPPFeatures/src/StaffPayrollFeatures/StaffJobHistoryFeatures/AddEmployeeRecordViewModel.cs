/*
 * Adds a position and salary change record, prefilled from the staff member's current job-history
 * record. SaveAsync checks the salary and start date and sends one create request. On success it
 * sets Saved, broadcasts RefreshStaffMessage so the staff list reloads, and raises RequestClose
 * with true; Cancel raises RequestClose with false. Closing the window is left to whoever handles
 * RequestClose.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP.Features.StaffPayrollFeatures.StaffFeatures;
using SmartLedgerAPP.ViewModels;
using System;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;

/// <summary>
/// A new position/salary change record for one staff member, starting from that member's current
/// record. The server starts the record on the first of its month and closes the open one.
/// </summary>
public partial class AddEmployeeRecordViewModel : ViewModelBase
{
    private readonly ApiService _apiService;
    /// <summary>
    /// Taken from the current record and sent with every save.
    /// </summary>
    private readonly int _staffId;

    /// <summary>
    /// Raised with true after a successful save and with false on cancel.
    /// </summary>
    public event Action<bool>? RequestClose;

    public string EmployeeCode { get; }
    public string EmployeeName { get; }

    [ObservableProperty] private string _position = string.Empty;
    [ObservableProperty] private decimal? _baseSalary;
    [ObservableProperty] private DateTimeOffset? _effectiveStartDateOffset;
    [ObservableProperty] private DateTimeOffset? _effectiveEndDateOffset;
    [ObservableProperty] private string? _changeReason;
    [ObservableProperty] private string? _remark;
    [ObservableProperty] private string _errorMessage = string.Empty;
    [ObservableProperty] private bool _isSaving;

    /// <summary>True once a record was saved.</summary>
    public bool Saved { get; private set; }

    public AddEmployeeRecordViewModel(StaffJobHistoryResponseModel current)
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _staffId = current.StaffId;
        EmployeeCode = current.StaffCode;
        EmployeeName = current.StaffName;
        Position = current.Position;
        BaseSalary = current.BaseSalary;

        // A change starts in the month after the current record at the earliest.
        var today = DateTime.Today;
        // Example: on any day in March the default start is 1 April of that year, and a December
        // date rolls into January of the next year through AddMonths.
        EffectiveStartDateOffset = new DateTimeOffset(new DateTime(today.Year, today.Month, 1).AddMonths(1));
    }

    [RelayCommand]
    private async Task SaveAsync()
    {
        ErrorMessage = string.Empty;

        // A null salary counts as 0, so an empty box is rejected just like zero or a negative
        // amount.
        if ((BaseSalary ?? 0) <= 0)
        {
            ErrorMessage = "လစာသည် 0 ထက်ကြီးရမည်";
            return;
        }

        if (EffectiveStartDateOffset is null)
        {
            ErrorMessage = "စတင်သည့်ရက်စွဲ ထည့်သွင်းရန် လိုအပ်ပါသည်";
            return;
        }

        IsSaving = true;
        try
        {
            // An emptied position box is sent as an empty string, not rejected. Only the calendar
            // date of each picker value is sent, without its time or offset. The end date is
            // optional, and a blank reason or remark goes out as null.
            var response = await _apiService.StaffJobHistoryCreate(new StaffJobHistoryRequestModel
            {
                StaffId = _staffId,
                Position = Position?.Trim() ?? string.Empty,
                BaseSalary = BaseSalary ?? 0,
                EffectiveStartDate = DateOnly.FromDateTime(EffectiveStartDateOffset.Value.Date),
                EffectiveEndDate = EffectiveEndDateOffset is { } end ? DateOnly.FromDateTime(end.Date) : null,
                ChangeReason = string.IsNullOrWhiteSpace(ChangeReason) ? null : ChangeReason.Trim(),
                Remark = string.IsNullOrWhiteSpace(Remark) ? null : Remark.Trim()
            });

            if (response is not null && response.IsSuccess)
            {
                Saved = true;
                // The staff list shows the position, which a change record updates.
                WeakReferenceMessenger.Default.Send(new RefreshStaffMessage());
                RequestClose?.Invoke(true);
            }
            else
            {
                // A null response counts as failure and gets the fixed fallback message.
                ErrorMessage = response?.Message ?? "မှတ်တမ်း သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ချိတ်ဆက်မှု မအောင်မြင်ပါ: " + ex.Message;
        }
        finally
        {
            // Reset in finally, so the save button state recovers after a success, a failure or an
            // exception.
            IsSaving = false;
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        RequestClose?.Invoke(false);
    }
}
