/*
 * View model for a dialog that records a replacement delivery against one raw-material adjustment
 * and lists the earlier replacements for it. InitializeAsync copies the adjustment row into
 * display fields and the Replacement request, then loads staff choices and history. The bound
 * wrapper properties write straight into Replacement, which SaveAsync validates and posts. On
 * success it refreshes the totals, broadcasts a refresh message and closes through CloseAction.
 * InitializeAsync must run first, because it sets the adjustment id that both the history load and
 * the save use.
 */
using System.Collections.ObjectModel;
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.InventoryFeatures.RmAdjustmentFeatures;
using Domain.Features.StaffPayrollFeatures.StaffFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.ViewModels;
using System.Diagnostics.CodeAnalysis;

namespace SmartLedgerAPP.Features.InventoryFeatures.RmAdjustmentFeatures;

/// <summary>
/// Single dialog for an adjustment replacement (delivery fill + read-only history).
/// </summary>
public partial class RmAdjustmentReplacementDialogViewModel : ViewModelBase
{
    /// <summary>
    /// Resolved from the app's service container in the constructor rather than injected.
    /// </summary>
    private readonly ApiService _apiService;

    /// <summary>
    /// Request body sent on save; ReplacedQtyInput, ReplacementDate, Remark and SelectedReceivedBy
    /// all write into this one instance.
    /// </summary>
    [ObservableProperty]
    private RmAdjustmentReplacementRequestModel _replacement = new();

    [ObservableProperty]
    private string _adjustmentNo = string.Empty;

    [ObservableProperty]
    private string _rawMaterialName = string.Empty;

    [ObservableProperty]
    private string _unitName = "-";

    /// <summary>
    /// Changing this or QtyReplaced does not refresh the derived remaining properties by itself, so
    /// every setter site calls RaiseRemainingChanged afterwards.
    /// </summary>
    [ObservableProperty]
    private decimal _qtyToExchange;

    [ObservableProperty]
    private decimal _qtyReplaced;

    [ObservableProperty]
    private string? _errorMessage = string.Empty;

    [ObservableProperty]
    private bool _isSaving;

    /// <summary>
    /// Set only in InitializeAsync; its change hook also refreshes DialogTitle.
    /// </summary>
    [ObservableProperty]
    private bool _canFillDelivery;

    [ObservableProperty]
    private StaffLookupResponseModel? _selectedReceivedBy;

    public ObservableCollection<StaffLookupResponseModel> StaffOptions { get; } = new();

    public ObservableCollection<RmAdjustmentReplacementResponseModel> History { get; } = new();

    public string DialogTitle => CanFillDelivery ? "ပြန်လည် ရရှိမှု ဖြည့်သွင်းခြင်း" : "ပြန်လည် ရရှိမှု မှတ်တမ်း";

    // Remaining qty = QtyToExchange - QtyReplaced, floored at 0.
    public decimal RemainingQty => QtyToExchange - QtyReplaced < 0 ? 0 : QtyToExchange - QtyReplaced;

    /// <summary>
    /// For example, QtyToExchange 10 and QtyReplaced 12 give RemainingQty 0, so this shows "0 /
    /// 10".
    /// </summary>
    public string RemainingDisplay => $"{RemainingQty:N0} / {QtyToExchange:N0}";

    public string RemainingHint => $"ကျန်ရှိ ပမာဏ - {RemainingDisplay}";

    public bool HasNoHistory => History.Count == 0;

    // Number box is never hard-capped; a soft warning shows instead.
    private decimal? _replacedQtyInput;
    /// <summary>
    /// Written by hand instead of generated so it can mirror the value into
    /// Replacement.ReplacedQty, storing null as 0, and refresh the overfill warning on each change.
    /// </summary>
    public decimal? ReplacedQtyInput
    {
        get => _replacedQtyInput;
        set
        {
            if (_replacedQtyInput == value) return;
            _replacedQtyInput = value;
            Replacement.ReplacedQty = value ?? 0;
            OnPropertyChanged(nameof(ReplacedQtyInput));
            OnPropertyChanged(nameof(HasOverfillWarning));
            OnPropertyChanged(nameof(OverfillWarning));
        }
    }

    /// <summary>
    /// An empty input counts as 0, so the warning never shows on an empty box; with 4 remaining, an
    /// input of 5 turns it on.
    /// </summary>
    public bool HasOverfillWarning => (ReplacedQtyInput ?? 0) > RemainingQty;

    public string OverfillWarning =>
        HasOverfillWarning
            ? $"ပြန်လည် ရရှိသည့် ပမာဏ သည် ကျန်ရှိ ပမာဏ ({RemainingQty:N0}) ထက် မကျော်လွန်ရပါ။"
            : string.Empty;

    public DateTime? ReplacementDate
    {
        // A default DateOnly stands for "no date" and is shown as an empty picker.
        get => Replacement.ReplacementDate == default
            ? null
            : Replacement.ReplacementDate.ToDateTime(TimeOnly.MinValue);
        set
        {
            // Clearing the picker stores default, which Validate then rejects; any time part is
            // dropped.
            Replacement.ReplacementDate = value == null ? default : DateOnly.FromDateTime(value.Value.Date);
            OnPropertyChanged(nameof(ReplacementDate));
        }
    }

    public string? Remark
    {
        get => Replacement.Remark;
        set
        {
            if (Replacement.Remark == value) return;
            Replacement.Remark = value;
            OnPropertyChanged(nameof(Remark));
        }
    }

    public RmAdjustmentReplacementDialogViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        // Defaults to today so a fresh dialog already passes the date check.
        Replacement.ReplacementDate = DateOnly.FromDateTime(DateTime.Today);
    }

    public Action<bool>? CloseAction { get; set; }

    // Updated adjustment returned after a successful save.
    public RmAdjustmentResponseModel? UpdatedAdjustment { get; private set; }

    partial void OnSelectedReceivedByChanged(StaffLookupResponseModel? value)
    {
        // Only the staff Id is sent; clearing the selection sends null.
        Replacement.ReceivedBy = value?.Id;
    }

    partial void OnCanFillDeliveryChanged(bool value)
    {
        OnPropertyChanged(nameof(DialogTitle));
    }

    public async Task InitializeAsync(RmAdjustmentResponseModel row, bool allowFill)
    {
        // Filling is allowed only when both the caller and the row allow it; otherwise the dialog
        // is history only.
        CanFillDelivery = allowFill && row.CanFillDelivery;
        Replacement.RmAdjustmentId = row.Id;
        AdjustmentNo = row.AdjustmentNo;
        RawMaterialName = string.IsNullOrWhiteSpace(row.RawMaterialCode)
            ? row.RawMaterialName
            : $"{row.RawMaterialCode} - {row.RawMaterialName}";
        UnitName = row.UnitName ?? "-";
        QtyToExchange = row.QtyToExchange;
        QtyReplaced = row.QtyReplaced;
        // Needed because the generated quantity setters do not notify the computed remaining and
        // warning properties.
        RaiseRemainingChanged();

        // Run one after the other; the history call reads RmAdjustmentId, which was set above.
        await LoadStaffAsync();
        await LoadHistoryAsync();
    }

    private async Task LoadStaffAsync()
    {
        try
        {
            var staff = await _apiService.GetStaffLookup();
            // Cleared before the result is checked, so an unsuccessful response leaves an empty
            // list.
            StaffOptions.Clear();
            if (staff != null && staff.IsSuccess && staff.Data != null)
            {
                foreach (var item in staff.Data)
                    StaffOptions.Add(item);
            }
        }
        catch (Exception ex)
        {
            // Load failures are reported in ErrorMessage instead of thrown, which leaves the
            // dialog open.
            ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    private async Task LoadHistoryAsync()
    {
        try
        {
            var result = await _apiService.GetRmAdjustmentReplacements(Replacement.RmAdjustmentId);
            History.Clear();
            if (result != null && result.IsSuccess && result.Data != null)
            {
                foreach (var item in result.Data)
                    History.Add(item);
            }
            // HasNoHistory is computed from Count, so it must be raised by hand after the refill.
            OnPropertyChanged(nameof(HasNoHistory));
        }
        catch (Exception ex)
        {
            ErrorMessage = "မှတ်တမ်း ဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    private void RaiseRemainingChanged()
    {
        OnPropertyChanged(nameof(RemainingQty));
        OnPropertyChanged(nameof(RemainingDisplay));
        OnPropertyChanged(nameof(RemainingHint));
        OnPropertyChanged(nameof(HasOverfillWarning));
        OnPropertyChanged(nameof(OverfillWarning));
    }

    [RelayCommand]
    private async Task SaveAsync()
    {
        // Validate fills ErrorMessage itself when it fails.
        if (!Validate()) return;

        // IsSaving stays true during the call and is reset in finally on every path.
        IsSaving = true;
        ErrorMessage = string.Empty;
        try
        {
            var response = await _apiService.RmAdjustmentReplacementCreate(Replacement);
            // A save counts as successful only when IsSuccess is true and Data is non-null;
            // otherwise the server message, or a fixed fallback, is shown.
            if (response is { IsSuccess: true, Data: var updated } && updated != null)
            {
                UpdatedAdjustment = updated;
                // Refresh the totals shown in this panel from the server response.
                QtyToExchange = updated.QtyToExchange;
                QtyReplaced = updated.QtyReplaced;
                RaiseRemainingChanged();

                // Notify list tabs to refresh.
                WeakReferenceMessenger.Default.Send(new RefreshRmAdjustmentsMessage());

                // true reports a completed save to the host; Cancel passes false.
                CloseAction?.Invoke(true);
            }
            else
            {
                ErrorMessage = response?.Message ?? "ပြန်လည် ရရှိမှု သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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

    [RelayCommand]
    private void Cancel()
    {
        CloseAction?.Invoke(false);
    }

    /// <summary>
    /// Checks run in order and the first failure wins: quantity above 0, then not over the
    /// remaining amount, then a date is set. For example, an empty box reports the quantity message
    /// even if the date is also missing.
    /// </summary>
    private bool Validate()
    {
        ErrorMessage = string.Empty;
        if ((ReplacedQtyInput ?? 0) <= 0)
        {
            ErrorMessage = "ပြန်လည် ရရှိသည့် ပမာဏ ထည့်သွင်းရန် လိုအပ်ပါသည်။";
            return false;
        }
        if (HasOverfillWarning)
        {
            ErrorMessage = OverfillWarning;
            return false;
        }
        if (Replacement.ReplacementDate == default)
        {
            ErrorMessage = "ပြန်လည် ရရှိသည့် ရက်စွဲ ထည့်သွင်းရန် လိုအပ်ပါသည်။";
            return false;
        }
        return true;
    }
}
