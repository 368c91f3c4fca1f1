/*
 * Backs a form that creates, edits or deletes one township list record through ApiService, keeping
 * the edited values in TownshipList for binding. The caller fills the form either with
 * LoadTownshipListDataAsync for an existing record or with GetNextVillageCodeAsync for a new one,
 * and then one of the generated commands sends it. A successful save or delete sends
 * RefreshTownshipListMessage on the weak-reference messenger and then runs CloseAction. Failures
 * are caught and shown through ErrorMessage. IsSaving is true only while a create, update or
 * delete request is running.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.MasterSetupFeatures.TownshipListFeatures;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;

namespace SmartLedgerAPP.Features.TownshipListFeatures
{
    public partial class TownshipListFormViewModel : ViewModelBase
    {
        private readonly ApiService _apiService;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// The shown code never replaces this instance. Loading copies values into it, and create
        /// and update send this same object.
        /// </summary>
        [ObservableProperty]
        private TownshipListRequestModel _townshipList = new TownshipListRequestModel();

        [ObservableProperty]
        private string _errorMessage = string.Empty;

        [ObservableProperty]
        private bool _isSaving;

        public TownshipListFormViewModel()
        {
            // Both services come from the application container at construction, so
            // App.Current.Services must be built first. GetRequiredService throws if either
            // service is not registered.
            _apiService = App.Current.Services.GetRequiredService<ApiService>();
            _dialogService = App.Current.Services.GetRequiredService<IDialogService>();
        }

        /// <summary>
        /// Set by whoever hosts the form. Every call uses a null-conditional invoke, so an unset
        /// action is simply skipped.
        /// </summary>
        public Action? CloseAction { get; set; }

        private bool TryValidateForm()
        {
            // Using your existing base method to validate the model
            if (!ValidateModel(TownshipList, nameof(TownshipList)))
            {
                // Any validation failure from the base ValidateModel gives this single fixed
                // message, and the calling command stops before IsSaving is set.
                ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
                return false;
            }

            ErrorMessage = string.Empty;
            return true;
        }

        public async Task GetNextVillageCodeAsync()
        {
            try
            {
                // Only the literal prefix "V" is passed. The returned code is used as given.
                var response = await _apiService.GetNextSerialCode("V");
                
                if (response != null && response.IsSuccess && response.Data != null)
                {
                    // VillageCode is overwritten only on success with non-null data. On any other
                    // outcome the old code stays and the server message is shown, or a fixed
                    // fallback when the response is null or has no message.
                    TownshipList.VillageCode = response.Data;
                }
                else
                {
                    ErrorMessage = response?.Message ?? "ကျေးရွာ နံပါတ်အသစ် ရယူခြင်း မအောင်မြင်ပါ။";
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = $"ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: {ex.Message}";
            }
        }

        [RelayCommand]
        private async Task CreateTownshipListAsync()
        {
            // Validation runs before IsSaving is raised, so an invalid form never toggles the busy
            // state.
            if (!TryValidateForm()) return;

            IsSaving = true;
            ErrorMessage = string.Empty;

            try
            {
                var response = await _apiService.TownshipListCreate(TownshipList);
                if (response != null && response.IsSuccess)
                {
                    // Notify TownshipListViewmodel to refresh
                    WeakReferenceMessenger.Default.Send(new RefreshTownshipListMessage());
                    CloseAction?.Invoke();
                }
                else
                {
                    ErrorMessage = response?.Message ?? "ကျေးရွာစာရင်းအသစ် သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = $"လိုင်းချိတ်ဆက်မှု ချို့ယွင်းချက်: {ex.Message}";
            }
            finally
            {
                // Runs on success, failure and exception alike, so the busy flag cannot stay set.
                IsSaving = false;
            }
        }

        [RelayCommand]
        private async Task UpdateTownshipListAsync()
        {
            if (!TryValidateForm()) return;

            IsSaving = true;
            ErrorMessage = string.Empty;

            try
            {
                var response = await _apiService.TownshipListUpdate(TownshipList);
                if (response != null && response.IsSuccess)
                {
                    // Notify TownshipListViewmodel to refresh
                    WeakReferenceMessenger.Default.Send(new RefreshTownshipListMessage());
                    CloseAction?.Invoke();
                }
                else
                {
                    ErrorMessage = response?.Message ?? "ကျေးရွာစာရင်းပြင်ဆင်မှု သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = $"လိုင်းချိတ်ဆက်မှု ချို့ယွင်းချက်: {ex.Message}";
            }
            finally
            {
                IsSaving = false;
            }
        }

        [RelayCommand]
        private async Task DeleteTownshipListAsync()
        {
            // An Id of zero or less marks a record that was never saved. The check comes before
            // the confirmation dialog, so the user is not asked to confirm an impossible delete.
            if (TownshipList == null || TownshipList.Id <= 0)
            {
                ErrorMessage = "ဖျက်သိမ်းရန် ကျေးရွာစာရင်း ID ရှာမတွေ့ပါ။";
                return;
            }

            // Confirm before delete
            bool confirm = await _dialogService.ConfirmDeleteAsync("ကျေးရွာစာရင်း");
            // Declining leaves ErrorMessage and IsSaving untouched.
            if (!confirm)
            {
                return;
            }

            IsSaving = true;
            ErrorMessage = string.Empty;

            try
            {
                var response = await _apiService.TownshipListDelete(TownshipList.Id);
                if (response != null && response.IsSuccess)
                {
                    // Notify TownshipListViewmodel to refresh
                    WeakReferenceMessenger.Default.Send(new RefreshTownshipListMessage());
                    CloseAction?.Invoke();
                }
                else
                {
                    ErrorMessage = response?.Message ?? "ကျေးရွာစာရင်း ဖျက်သိမ်းခြင်း မအောင်မြင်ပါ။";
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = $"လိုင်းချိတ်ဆက်မှု ချို့ယွင်းချက်: {ex.Message}";
            }
            finally
            {
                IsSaving = false;
            }
        }

        /// <summary>
        /// Unlike the commands, this method does not set IsSaving or clear an earlier ErrorMessage
        /// before fetching.
        /// </summary>
        public async Task LoadTownshipListDataAsync(int townshipListId)
        {
            try
            {
                var response = await _apiService.GetTownshipListById(townshipListId);
                if (response != null && response.IsSuccess && response.Data != null)
                {
                    // Adapt maps the fetched data onto the existing TownshipList instead of
                    // assigning a new object.
                    response.Data.Adapt(TownshipList);
                }
                else
                {
                    ErrorMessage = response?.Message ?? "အချက်အလက်များ ရှာမတွေ့ပါ။";
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = $"ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: {ex.Message}";
            }
        }

        [RelayCommand]
        private void Cancel()
        {
            // Closes without sending the refresh message, because nothing was changed.
            CloseAction?.Invoke();
        }
    }
}
