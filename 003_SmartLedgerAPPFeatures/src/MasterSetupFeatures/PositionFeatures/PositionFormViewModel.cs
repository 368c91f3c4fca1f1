/*
 * Backs a form that creates, updates, deletes or loads one position record through the API
 * service. The form edits the observable Position object. Each save or delete command toggles
 * IsSaving around its API call and reports failures through ErrorMessage. On success it sends
 * RefreshPositionsMessage on the default weak-reference messenger and then calls CloseAction,
 * which the view supplies. LoadPositionDataAsync fills the existing Position instance from a
 * fetched record.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.MasterSetupFeatures.PositionFeatures;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.PositionFeatures;

public partial class PositionFormViewModel : ViewModelBase
{
    #region[Fields]
    [ObservableProperty]
    private PositionRequestModel _position = new PositionRequestModel();
    private readonly ApiService _apiService;
    private readonly IDialogService _dialogService;
    [ObservableProperty]
    private string _errorMessage = string.Empty;
    [ObservableProperty]
    private bool _isSaving;
    #endregion

    #region[Ctor]
    public PositionFormViewModel()
    {
        // Both services come from the application's container, so App.Current.Services must be
        // built before this constructor runs. GetRequiredService throws if a service is not
        // registered.
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _dialogService = App.Current.Services.GetRequiredService<IDialogService>();
    }

    /// <summary>
    /// The view sets this. The invocations are null-conditional, so if it is left unset, success
    /// and Cancel leave the form open.
    /// </summary>
    public Action? CloseAction { get; set; }
    #endregion

    #region[Commands]
    /// <summary>
    /// The toolkit generates CreatePositionCommand from this method, dropping the Async suffix.
    /// </summary>
    [RelayCommand]
    private async Task CreatePositionAsync()
    {
        var validationContext = new ValidationContext(Position);
        // Passing true checks every validation attribute, not only required ones. Any failure
        // shows the same fixed message, and the individual results are discarded because the list
        // is null.
        if (!Validator.TryValidateObject(Position, validationContext, null, true))
        {
            ErrorMessage = "ရာထူးအမည် ထည့်သွင်းရန် လိုအပ်ပါသည်";
            return;
        }

        // IsSaving is raised only after validation passes, so a rejected form never shows the
        // saving state.
        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.PositionCreate(Position);
            // A null result counts as failure and falls through to the fallback message.
            if (result is not null && result.IsSuccess)
            {
                // The refresh message is sent before closing, so listeners can reload while this
                // form goes away.
                WeakReferenceMessenger.Default.Send(new RefreshPositionsMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = result?.Message ?? "ရာထူးအသစ် သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "လိုင်းချိတ်ဆက်မှု ချို့ယွင်းချက်: " + ex.Message;
        }
        finally
        {
            // Running this in finally resets IsSaving after success, an error result or an
            // exception.
            IsSaving = false;
        }
    }

    /// <summary>
    /// Follows the same validate, save, refresh and close flow as create, but calls PositionUpdate.
    /// </summary>
    [RelayCommand]
    private async Task UpdatePositionAsync()
    {
        var validationContext = new ValidationContext(Position);
        if (!Validator.TryValidateObject(Position, validationContext, null, true))
        {
            ErrorMessage = "ရာထူးအမည် ထည့်သွင်းရန် လိုအပ်ပါသည်";
            return;
        }

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.PositionUpdate(Position);
            if (result is not null && result.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshPositionsMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = result?.Message ?? "ရာထူးပြင်ဆင်မှု သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
    private async Task DeletePositionAsync()
    {
        // An Id of zero or less is rejected before any dialog is shown. For example, a new,
        // unsaved model with Id 0 cannot be deleted.
        if (Position is null || Position.Id <= 0)
        {
            ErrorMessage = "ဖျက်သိမ်းရန် ရာထူး ID ရှာမတွေ့ပါ။";
            return;
        }

        var confirm = await _dialogService.ConfirmDeleteAsync("ရာထူး");
        // A declined confirmation returns without touching IsSaving or ErrorMessage.
        if (!confirm)
            return;

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.PositionDelete(Position.Id);
            if (result is not null && result.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshPositionsMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = result?.Message ?? "ရာထူး ဖျက်သိမ်းခြင်း မအောင်မြင်ပါ။";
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
    /// This is not a command; the caller passes the id. It does not toggle IsSaving, and on failure
    /// Position keeps its previous values.
    /// </summary>
    public async Task LoadPositionDataAsync(int positionId)
    {
        try
        {
            var result = await _apiService.GetPositionById(positionId);
            if (result is not null && result.IsSuccess && result.Data is not null)
            {
                // Mapster copies into the existing object, so the Position reference is unchanged
                // and no change notification is raised for Position itself.
                result.Data.Adapt(Position);
            }
            else
            {
                ErrorMessage = result?.Message ?? "အချက်အလက်များ ရှာမတွေ့ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        // Closes without sending a refresh message.
        CloseAction?.Invoke();
    }
    #endregion
}
