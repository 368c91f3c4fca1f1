/*
 * A view model behind a raw-material form that creates, updates or deletes one record through
 * ApiService and then closes its host. The constructor takes ApiService and IDialogService from
 * the app's service provider and starts loading the category and unit dropdowns without awaiting
 * them. Dropdown selections and the minimum-stock input are copied into the shared RawMaterial
 * request model, which the save commands validate and send. After a successful API call a command
 * broadcasts RefreshRawMaterialsMessage and calls CloseAction, while failures are written to
 * ErrorMessage. Record loading and list loading can finish in either order, so both paths re-run
 * the selection sync.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.MasterSetupFeatures.CategoryFeatures;
using Domain.Features.MasterSetupFeatures.ProductUnitFeatures;
using Domain.Features.MasterSetupFeatures.RawMaterialFeatures;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Admin.App.Apis;
using Shared;
using Shared.Enums;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.RawMaterialFeatures
{
    public partial class RawMaterialFormViewModel : ViewModelBase
    {
        /// <summary>
        /// The one request object the form binds to; create and update send it, and Adapt and the
        /// change handlers mutate it in place rather than replacing it.
        /// </summary>
        [ObservableProperty] private RawMaterialRequestModel _rawMaterial = new();
        [ObservableProperty] private ObservableCollection<UnitLookupResponseModel> _unitList = new();
        [ObservableProperty] private ObservableCollection<CategoryResponseModel> _cateList = new();

        /// <summary>
        /// Shared by every operation, so it shows whichever failure was written last.
        /// </summary>
        [ObservableProperty] private string _errorMessage = string.Empty;
        /// <summary>
        /// True only while a command's API call is in flight; each command resets it in finally.
        /// </summary>
        [ObservableProperty] private bool _isSaving;
        [ObservableProperty] private UnitLookupResponseModel? _selectedUnit;
        [ObservableProperty] private CategoryResponseModel? _selectedCategory;

        private readonly ApiService _apiService;
        private readonly IDialogService _dialogService;

        public RawMaterialFormViewModel()
        {
            _apiService = App.Current.Services.GetRequiredService<ApiService>();
            _dialogService = App.Current.Services.GetRequiredService<IDialogService>();

            // Neither call is awaited, so the constructor returns before the lists arrive; each
            // loader catches its own exceptions and reports them through ErrorMessage.
            _ = LoadCategoryListAsync();
            _ = LoadUnitListAsync();
        }

        /// <summary>
        /// Assigned by whatever hosts the form; while null, the commands finish without closing
        /// anything.
        /// </summary>
        public Action? CloseAction { get; set; }
        /// <summary>
        /// Nullable so the input box can be blank while the request model still holds a number.
        /// </summary>
        private decimal? _minStockLevelInput;

        public decimal? MinStockLevelInput
        {
            get => _minStockLevelInput;
            // A blank input stores 0 in MinStockLevel, so null becomes 0 and 12.5 stays 12.5.
            set
            {
                _minStockLevelInput = value;
                RawMaterial.MinStockLevel = value ?? 0;
                OnPropertyChanged(nameof(MinStockLevelInput));
            }
        }
        /// <summary>
        /// Generated hook for SelectedUnit; a null selection clears UnitId, and SyncSelectedUnit
        /// assigning SelectedUnit also lands here.
        /// </summary>
        partial void OnSelectedUnitChanged(UnitLookupResponseModel? value)
        {
            RawMaterial.UnitId = value?.Id;
        }

        partial void OnSelectedCategoryChanged(CategoryResponseModel? value)
        {
            RawMaterial.CategoryId = value?.Id;
        }

        [RelayCommand]
        private async Task CreateRawMaterialAsync()
        {
            // Passing true checks every data-annotation attribute, not just Required; the
            // individual results are discarded and a single fixed message is shown.
            var validationContext = new ValidationContext(RawMaterial);
            if (!Validator.TryValidateObject(RawMaterial, validationContext, null, true))
            {
                ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
                return;
            }

            IsSaving = true;
            ErrorMessage = string.Empty;

            try
            {
                var result = await _apiService.RawMaterialCreate(RawMaterial);

                // A null result and an unsuccessful result both take the else branch, where the
                // server's message is used if there is one.
                if (result != null && result.IsSuccess)
                {
                    // Sent before closing so that listeners can reload their raw-material lists.
                    WeakReferenceMessenger.Default.Send(new RefreshRawMaterialsMessage());
                    CloseAction?.Invoke();
                }
                else
                {
                    ErrorMessage = result?.Message ?? "ကုန်ကြမ်းအသစ် သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
        private async Task UpdateRawMaterialAsync()
        {
            var validationContext = new ValidationContext(RawMaterial);
            if (!Validator.TryValidateObject(RawMaterial, validationContext, null, true))
            {
                ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
                return;
            }

            IsSaving = true;
            ErrorMessage = string.Empty;

            try
            {
                var result = await _apiService.RawMaterialUpdate(RawMaterial);

                if (result != null && result.IsSuccess)
                {
                    WeakReferenceMessenger.Default.Send(new RefreshRawMaterialsMessage());
                    CloseAction?.Invoke();
                }
                else
                {
                    ErrorMessage = result?.Message ?? "ကုန်ကြမ်းပြင်ဆင်မှု သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
        private async Task DeleteRawMaterialAsync()
        {
            // An Id of zero or less means the record was never saved; this is checked before
            // asking for confirmation.
            if (RawMaterial == null || RawMaterial.Id <= 0)
            {
                ErrorMessage = "ဖျက်သိမ်းရန် ကုန်ကြမ်း ID ရှာမတွေ့ပါ။";
                return;
            }

            bool confirmed = await _dialogService.ConfirmDeleteAsync("ကုန်ကြမ်း");
            // Declining leaves IsSaving and ErrorMessage untouched.
            if (!confirmed)
                return;

            IsSaving = true;
            ErrorMessage = string.Empty;

            try
            {
                var result = await _apiService.RawMaterialDelete(RawMaterial.Id);

                if (result != null && result.IsSuccess)
                {
                    WeakReferenceMessenger.Default.Send(new RefreshRawMaterialsMessage());
                    CloseAction?.Invoke();
                }
                else
                {
                    ErrorMessage = result?.Message ?? "ကုန်ကြမ်း ဖျက်သိမ်းခြင်း မအောင်မြင်ပါ။";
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
        /// Requests the next serial code for the "RM" key and writes it to RawMaterial.RmCode; on
        /// failure RmCode keeps its old value, and IsSaving is not used.
        /// </summary>
        public async Task GetNextCategoryCode()
        {
            try
            {
                var result = await _apiService.GetNextSerialCode("RM");
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    RawMaterial.RmCode = result.Data;
                }
                else
                {
                    ErrorMessage = result?.Message ?? "ကုဒ်အသစ်ရယူခြင်း မအောင်မြင်ပါ။";
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
            }
        }

        public async Task LoadRawMaterialDataAsync(int rawMaterialId)
        {
            try
            {
                var result = await _apiService.GetRawMaterialById(rawMaterialId);

                if (result is { IsSuccess: true, Data: not null })
                {
                    // Copies the fetched data onto the existing RawMaterial instance, so the form
                    // stays bound to the same object.
                    result.Data.Adapt(RawMaterial);
                    // Goes through the property so the input box shows the loaded value and raises
                    // its change notification.
                    MinStockLevelInput = RawMaterial.MinStockLevel;
                    // This only takes effect if the lists have already loaded; otherwise the
                    // loaders run the sync when they finish.
                    SyncSelectedUnit();
                    SyncSelectedCategory();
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

        private async Task LoadUnitListAsync()
        {
            try
            {
                // nameof yields the enum member's name as the query string.
                var unitTypeQuery = nameof(EnumUnitType.RAW);

                var result = await _apiService.GetProductUnitDropdownByType(unitTypeQuery);

                // An unsuccessful result leaves the current list as it is and writes no error.
                if (result is { IsSuccess: true, Data: not null })
                {
                    // Replacing the whole collection raises a single UnitList change notification.
                    UnitList = new ObservableCollection<UnitLookupResponseModel>(result.Data);
                    SyncSelectedUnit();
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = "ယူနစ်စာရင်း ဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
            }
        }

        private async Task LoadCategoryListAsync()
        {
            try
            {
                var categoryTypeQuery = nameof(EnumCategoryType.RAW);
                var result = await _apiService.GetCategoryDropdownByType(categoryTypeQuery);

                if (result is { IsSuccess: true, Data: not null })
                {
                    CateList = new ObservableCollection<CategoryResponseModel>(result.Data);
                    SyncSelectedCategory();
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = "အမျိုးအစားစာရင်း ဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
            }
        }

        /// <summary>
        /// Closes without sending a refresh message, so nothing is saved.
        /// </summary>
        [RelayCommand]
        private void Cancel()
        {
            CloseAction?.Invoke();
        }

        /// <summary>
        /// Keeps SelectedUnit in step with RawMaterial.UnitId. An empty list, or a null UnitId,
        /// leaves the selection unchanged. If the Id is missing from the list, FirstOrDefault
        /// returns null, and OnSelectedUnitChanged then clears UnitId: for example UnitId 5 with
        /// list Ids 1 and 2 gives SelectedUnit null and UnitId null.
        /// </summary>
        private void SyncSelectedUnit()
        {
            if (!UnitList.Any())
                return;

            if (RawMaterial.UnitId.HasValue)
            {
                SelectedUnit = UnitList.FirstOrDefault(x => x.Id == RawMaterial.UnitId.Value);
            }
        }

        /// <summary>
        /// Works the same way as SyncSelectedUnit, for CategoryId; a category Id that is not in
        /// CateList ends up cleared through OnSelectedCategoryChanged.
        /// </summary>
        private void SyncSelectedCategory()
        {
            if (!CateList.Any())
                return;

            if (RawMaterial.CategoryId.HasValue)
            {
                SelectedCategory = CateList.FirstOrDefault(x => x.Id == RawMaterial.CategoryId.Value);
            }
        }
    }
}
