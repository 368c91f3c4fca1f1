/*
 * Backs a form for creating, editing and deleting one exchange rate. The form edits a single
 * ExchangeRateRequestModel, and the RateInput and date-offset properties convert picker and input
 * values onto it. SaveAsync routes to update or create by Id. Each command validates where it
 * applies, sets IsSaving around an ApiService call, and on success broadcasts
 * RefreshExchangeRateMessage and then runs CloseAction; failures and exceptions land in
 * ErrorMessage. For editing, a caller awaits LoadExchangeRateDataAsync first, which copies the
 * fetched record into the existing model.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.MasterSetupFeatures.ExchangeRateFeatures;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.ExchangeRateFeatures;

public partial class ExchangeRateFormViewModel : ViewModelBase
{
    [ObservableProperty]
    private bool _isSaving;
    private readonly ApiService _apiService;
    private readonly IDialogService _dialogService;
    /// <summary>
    /// Nullable backing value, so an empty input stays null here while the model receives 0.
    /// </summary>
    private decimal? _rateInput;
    public ExchangeRateFormViewModel()
    {
        // GetRequiredService throws if the service is not registered in the app container.
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _dialogService = App.Current.Services.GetRequiredService<IDialogService>();

        // A new form defaults to today; LoadExchangeRateDataAsync overwrites this when editing.
        ExchangeRate.StartDate = DateOnly.FromDateTime(DateTime.Today);
    }

    public decimal? RateInput
    {
        get => _rateInput;
        set
        {
            // Clearing the box stores null here but writes 0m to ExchangeRate.Rate.
            _rateInput = value;
            // Synchronize validated form model on input assignment
            ExchangeRate.Rate = value ?? 0m;
        }
    }

    /// <summary>
    /// Assigned by whoever opens the form; successful save, update, delete and Cancel invoke it,
    /// and when it is null nothing closes.
    /// </summary>
    public Action? CloseAction { get; set; }

    // Helpers to bind DatePickers to DateOnly
    public DateTimeOffset? StartDateOffset
    {
        // ToDateTime yields an unspecified-kind DateTime, which this constructor treats as local
        // midnight.
        get => new DateTimeOffset(ExchangeRate.StartDate.ToDateTime(TimeOnly.MinValue));
        set
        {
            // A null from the picker is ignored, so the start date can never be cleared.
            if (value.HasValue)
            {
                ExchangeRate.StartDate = DateOnly.FromDateTime(value.Value.Date);
                OnPropertyChanged(nameof(StartDateOffset));
            }
        }
    }

    public DateTimeOffset? EndDateOffset
    {
        get => ExchangeRate.EndDate.HasValue ? new DateTimeOffset(ExchangeRate.EndDate.Value.ToDateTime(TimeOnly.MinValue)) : null;
        set
        {
            // Unlike the start date, a null value clears the end date.
            ExchangeRate.EndDate = value.HasValue ? DateOnly.FromDateTime(value.Value.Date) : null;
            OnPropertyChanged(nameof(EndDateOffset));
        }
    }

    [ObservableProperty]
    private ExchangeRateRequestModel _exchangeRate = new();

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    [RelayCommand]
    private async Task SaveAsync()
    {
        // Id above 0 marks a loaded record; 0 or below creates a new one.
        if (ExchangeRate.Id > 0)
            await UpdateExchangeRateAsync();
        else
            await CreateExchangeRateAsync();
    }

    [RelayCommand]
    private async Task CreateExchangeRateAsync()
    {
        var validationContext = new ValidationContext(ExchangeRate);
        // Passing true checks every validation attribute, not only Required; results are
        // discarded, so only a general message is shown.
        if (!Validator.TryValidateObject(ExchangeRate, validationContext, null, true))
        {
            ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
            return;
        }

        // Set only after validation passes, so a rejected form never toggles the busy state.
        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.ExchangeRateCreate(ExchangeRate);
            // A null result or IsSuccess false both fall to the else branch, using the server
            // message or a fixed fallback.
            if (result?.IsSuccess == true)
            {
                // Lists listening for this message reload before the form closes.
                WeakReferenceMessenger.Default.Send(new RefreshExchangeRateMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = result?.Message ?? "ငွေလဲနှုန်းအသစ် သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "လိုင်းချိတ်ဆက်မှု ချို့ယွင်းချက်: " + ex.Message;
        }
        finally
        {
            // Runs after success, failure or exception, so the busy flag is always cleared.
            IsSaving = false;
        }
    }

    [RelayCommand]
    private async Task UpdateExchangeRateAsync()
    {
        var validationContext = new ValidationContext(ExchangeRate);
        if (!Validator.TryValidateObject(ExchangeRate, validationContext, null, true))
        {
            ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
            return;
        }

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.ExchangeRateUpdate(ExchangeRate);
            if (result?.IsSuccess == true)
            {
                WeakReferenceMessenger.Default.Send(new RefreshExchangeRateMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = result?.Message ?? "ငွေလဲနှုန်းပြင်ဆင်မှု သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
    private async Task DeleteExchangeRateAsync()
    {
        // A record that was never saved has no Id and cannot be deleted.
        if (ExchangeRate == null || ExchangeRate.Id <= 0)
        {
            ErrorMessage = "ဖျက်သိမ်းရန် ငွေလဲနှုန်း ID ရှာမတွေ့ပါ။";
            return;
        }

        // If the user declines, nothing changes and no API call is made.
        bool confirm = await _dialogService.ConfirmDeleteAsync("ငွေလဲနှုန်း");
        if (!confirm)
            return;

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.ExchangeRateDelete(ExchangeRate.Id);
            if (result?.IsSuccess == true)
            {
                WeakReferenceMessenger.Default.Send(new RefreshExchangeRateMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = result?.Message ?? "ငွေလဲနှုန်း ဖျက်သိမ်းခြင်း မအောင်မြင်ပါ။";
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
    /// Not a command; a caller awaits it with the record id before editing. Load errors set
    /// ErrorMessage but leave IsSaving untouched.
    /// </summary>
    public async Task LoadExchangeRateDataAsync(int exchangeRateId)
    {
        try
        {
            var result = await _apiService.GetExchangeRateById(exchangeRateId);
            if (result?.IsSuccess == true && result.Data != null)
            {
                // Adapt copies into the existing instance, so ExchangeRate raises no change
                // notification and the wrapper properties are raised by hand below.
                result.Data.Adapt(ExchangeRate);
                // Writes the backing field directly, skipping the setter's write back into the
                // model.
                _rateInput = ExchangeRate.Rate;
                OnPropertyChanged(nameof(StartDateOffset));
                OnPropertyChanged(nameof(EndDateOffset));
                OnPropertyChanged(nameof(RateInput));
            }
            else
                ErrorMessage = result?.Message ?? "အချက်အလက်များ ရှာမတွေ့ပါ။";
        }
        catch (Exception ex)
        {
            ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    [RelayCommand]
    private void Cancel() => CloseAction?.Invoke();
}
