/*
 * Backs a form that records manual damage of a raw material against its stock balance. The caller
 * fills the header fields from a stock balance row through LoadRawMaterial. The bound inputs write
 * into the Damage request model. CreateDamageAsync checks that model's data annotations before
 * sending it to the API. On success it broadcasts a refresh message and invokes CloseAction, which
 * the host sets to close the form.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.InventoryFeatures.RmStockBalanceFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.ViewModels;
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.InventoryFeatures.RmStockBalanceFeatures;

public partial class RmManualDamageFormViewModel : ViewModelBase
{
    private readonly ApiService _apiService;

    /// <summary>
    /// Request model sent to the API; the quantity and date wrappers below write straight into it.
    /// </summary>
    [ObservableProperty] private RmManualDamageRequestModel _damage = new RmManualDamageRequestModel();
    [ObservableProperty] private bool _isSaving;
    [ObservableProperty] private string _errorMessage = string.Empty;

    // Header Context
    [ObservableProperty] private string _rmCode = string.Empty;
    [ObservableProperty] private string _rmName = string.Empty;
    [ObservableProperty] private string _unitName = string.Empty;
    [ObservableProperty] private decimal _currentBalance;

    private decimal? _damagedQtyInput;
    public decimal? DamagedQtyInput
    {
        get => _damagedQtyInput;
        // A cleared input is kept as null here but written to the model as 0, so validation of
        // DamagedQty sees zero.
        set { _damagedQtyInput = value; Damage.DamagedQty = value ?? 0m; OnPropertyChanged(nameof(DamagedQtyInput)); }
    }

    public DateTimeOffset? DamageDateOffset
    {
        // Gives midnight of the stored date at the local offset, because the DateTime from
        // ToDateTime has an unspecified kind.
        get => new DateTimeOffset(Damage.DamageDate.ToDateTime(TimeOnly.MinValue));
        set
        {
            // A null from the picker is ignored, so clearing it keeps the last date in the model.
            if (value.HasValue)
            {
                Damage.DamageDate = DateOnly.FromDateTime(value.Value.Date);
                OnPropertyChanged(nameof(DamageDateOffset));
            }
        }
    }

    public RmManualDamageFormViewModel()
    {
        // Resolved from the app's service container, so App.Current.Services must be built before
        // this form is created.
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        Damage.DamageDate = DateOnly.FromDateTime(DateTime.Today);
    }

    public void LoadRawMaterial(RmStockBalanceResponseModel row)
    {
        // A null row leaves the model and header fields unchanged.
        if (row == null) return;
        Damage.RawMaterialId = row.RawMaterialId;
        RmCode = row.RmCode;
        RmName = row.RmName;
        UnitName = row.UnitName ?? "-";
        CurrentBalance = row.CurrentBalance;
    }

    [RelayCommand]
    private async Task CreateDamageAsync()
    {
        var context = new ValidationContext(Damage);
        var results = new System.Collections.Generic.List<ValidationResult>();
        if (!Validator.TryValidateObject(Damage, context, results, validateAllProperties: true))
        {
            ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
            return;
        }

        // Set only after validation passes, so a failed check never shows the saving state.
        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.RmManualDamageCreate(Damage);
            if (result != null && result.IsSuccess)
            {
                // Lets listening stock balance views reload before the form closes.
                WeakReferenceMessenger.Default.Send(new RefreshRmStockBalancesMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = result?.Message ?? "အပျက်အစီး မှတ်တမ်းတင်ခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            // Exceptions show their message after a fixed prefix, and the finally block still
            // clears IsSaving.
            ErrorMessage = "လိုင်းချိတ်ဆက်မှု ချို့ယွင်းချက်: " + ex.Message;
        }
        finally
        {
            IsSaving = false;
        }
    }

    [RelayCommand]
    private void Cancel() => CloseAction?.Invoke();

    /// <summary>
    /// While this is null, both saving and cancelling leave the form open.
    /// </summary>
    public Action? CloseAction { get; set; }
}
