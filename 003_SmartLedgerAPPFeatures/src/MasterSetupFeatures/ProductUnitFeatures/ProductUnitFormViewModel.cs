/*
 * View model for a product unit dialog that creates, edits or deletes a unit through the API
 * service. The constructor starts fetching the next serial code and the category list without
 * awaiting either one. LoadUnitDataAsync refills the same Unit object when an existing unit is
 * edited. Changing the unit type refetches categories, and the selected category writes its Id
 * back into Unit. Each command checks Unit, sets IsSaving around the API call, and on success
 * sends RefreshProductUnitsMessage and runs CloseAction; a failure goes to ErrorMessage.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.MasterSetupFeatures.CategoryFeatures;
using Domain.Features.MasterSetupFeatures.ProductUnitFeatures;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Shared.Enums;
using Shared.Extensions;
using SmartLedgerAPP.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.ProductUnitFeatures;

public partial class ProductUnitFormViewModel : ViewModelBase
{
    #region Dialog_Record_Management

    /// <summary>
    /// The request object that bindings, validation and every API call share. NotNull tells the
    /// nullable analyzer that the generated Unit property is never null after it is set up here.
    /// </summary>
    [ObservableProperty]
    [NotNull]
    private ProductUnitRequestModel? _unit = new ProductUnitRequestModel();

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    [ObservableProperty]
    private bool _isSaving;

    #endregion

    #region Category_Management

    /// <summary>
    /// Built once per instance from the enum values, for the type picker.
    /// </summary>
    public List<EnumItemModel<EnumUnitType>> UnitTypes { get; } = EnumExtensions.ToList<EnumUnitType>();

    public ObservableCollection<CategoryResponseModel> Categories { get; } = new ObservableCollection<CategoryResponseModel>();

    [ObservableProperty]
    private CategoryResponseModel? _selectedCategory;

    /// <summary>
    /// Generated hook for SelectedCategory. A null selection also sets CategoryId to null.
    /// </summary>
    partial void OnSelectedCategoryChanged(CategoryResponseModel? value)
    {
        Unit.CategoryId = value?.Id;
    }

    #endregion

    #region Initialization_Configuration

    private readonly ApiService _apiService;
    private readonly SmartLedgerAPP.Services.IDialogService _dialogService;

    /// <summary>
    /// Both startup calls run without being awaited and may finish in either order. Each catches
    /// its own exceptions into ErrorMessage, so neither fault escapes the constructor.
    /// </summary>
    public ProductUnitFormViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _dialogService = App.Current.Services.GetRequiredService<SmartLedgerAPP.Services.IDialogService>();

        GetNextUnitCode();
        LoadCategoriesAsync();
    }

    /// <summary>
    /// Wraps Unit.Type so that a type change raises a notification and reloads the categories.
    /// Setting the same value does nothing, so it causes no extra fetch.
    /// </summary>
    public string UnitType
    {
        get => Unit.Type;
        set
        {
            if (Unit.Type != value)
            {
                Unit.Type = value;
                OnPropertyChanged();
                LoadCategoriesAsync();
            }
        }
    }

    /// <summary>
    /// The type is captured before the await. If the type changes from A to B while A's fetch is
    /// pending, A's late response finds Unit.Type equal to B and is dropped, so B's fetch fills the
    /// list.
    /// </summary>
    private async Task LoadCategoriesAsync()
    {
        var currentType = Unit.Type;
        try
        {
            var response = await _apiService.GetCategoryDropdownByType(currentType);
            
            // Check if Unit type has changed while we were fetching
            if (Unit.Type != currentType) return;
            
            // Captured before the list is rebuilt so the current category stays selected if the
            // new list still holds it. If it is gone, FirstOrDefault returns null and
            // OnSelectedCategoryChanged clears CategoryId.
            var keepCategoryId = Unit.CategoryId;
            Categories.Clear();
            // A failed or empty response leaves the list empty rather than keeping the old
            // categories.
            if (response is { IsSuccess: true, Data: not null })
            {
                foreach (var category in response.Data)
                {
                    Categories.Add(category);
                }
            }

            SelectedCategory = Categories.FirstOrDefault(x => x.Id == keepCategoryId);
        }
        catch (Exception ex)
        {
            ErrorMessage = $"ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: {ex.Message}";
        }
    }

    #endregion

    #region Event_Callbacks

    public Action? CloseAction { get; set; }

    /// <summary>
    /// Passing true makes TryValidateObject check every validation attribute on Unit, not only
    /// Required. A failure returns before IsSaving is set, so no request is sent.
    /// </summary>
    [RelayCommand]
    private async Task CreateUnitAsync()
    {
        var context = new ValidationContext(Unit);
        if (!Validator.TryValidateObject(Unit, context, null, true))
        {
            ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
            return;
        }

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var response = await _apiService.ProductUnitCreate(Unit);

            if (response is { IsSuccess: true })
            {
                // The message is sent before the dialog closes so that listeners can reload the
                // unit list.
                WeakReferenceMessenger.Default.Send(new RefreshProductUnitsMessage());
                CloseAction?.Invoke();
            }
            else
            {
                // The fixed text is used when the response is null or has no message.
                ErrorMessage = response?.Message ?? "ယူနစ်အသစ် သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
    /// Follows the same flow as CreateUnitAsync but sends an update for the existing unit.
    /// </summary>
    [RelayCommand]
    private async Task UpdateUnitAsync()
    {
        var context = new ValidationContext(Unit);
        if (!Validator.TryValidateObject(Unit, context, null, true))
        {
            ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
            return;
        }

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var response = await _apiService.ProductUnitUpdate(Unit);

            if (response is { IsSuccess: true })
            {
                WeakReferenceMessenger.Default.Send(new RefreshProductUnitsMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = response?.Message ?? "ယူနစ်ပြင်ဆင်မှု သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
    private async Task DeleteUnitAsync()
    {
        // An Id of zero or below means the unit was never saved. In that case the method returns
        // before it asks the user to confirm.
        if (Unit == null || Unit.Id <= 0)
        {
            ErrorMessage = "ဖျက်သိမ်းရန် ယူနစ် ID ရှာမတွေ့ပါ။";
            return;
        }

        if (!await _dialogService.ConfirmDeleteAsync("ယူနစ်"))
        {
            return;
        }

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var response = await _apiService.ProductUnitDelete(Unit.Id);

            if (response is { IsSuccess: true })
            {
                WeakReferenceMessenger.Default.Send(new RefreshProductUnitsMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = response?.Message ?? "ယူနစ် ဖျက်သိမ်းခြင်း မအောင်မြင်ပါ။";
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
    /// Adapt copies the fields into the existing Unit instance, so bindings to Unit stay attached.
    /// UnitType is raised by hand because the Unit reference itself does not change. The category
    /// reload is awaited so the list for the loaded type can select the loaded CategoryId.
    /// </summary>
    public async Task LoadUnitDataAsync(int unitId)
    {
        try
        {
            var response = await _apiService.GetProductUnitById(unitId);
            if (response is { IsSuccess: true, Data: not null })
            {
                response.Data.Adapt(Unit);
                OnPropertyChanged(nameof(UnitType));
                await LoadCategoriesAsync();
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

    /// <summary>
    /// Raises notifications for both UnitCode and Unit, so bindings through either path refresh.
    /// </summary>
    public string UnitCode
    {
        get => Unit.UnitCode;
        set
        {
            if (Unit.UnitCode != value)
            {
                Unit.UnitCode = value;
                OnPropertyChanged(nameof(UnitCode));
                OnPropertyChanged(nameof(Unit));
            }
        }
    }

    /// <summary>
    /// Called from the constructor. On success it raises notifications for both UnitCode and Unit,
    /// matching the UnitCode setter.
    /// </summary>
    public async Task GetNextUnitCode()
    {
        try
        {
            var response = await _apiService.GetNextSerialCode("PU");
            // A saved unit loaded meanwhile keeps its own code.
            if (Unit.Id > 0) return;
            if (response is { IsSuccess: true, Data: not null })
            {
                Unit.UnitCode = response.Data;
                OnPropertyChanged(nameof(UnitCode));
                OnPropertyChanged(nameof(Unit));
            }
            else
            {
                ErrorMessage = response?.Message ?? "ကုဒ်အသစ်ရယူခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = $"ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: {ex.Message}";
        }
    }

    /// <summary>
    /// Closes the dialog without saving and without sending a refresh message.
    /// </summary>
    [RelayCommand]
    private void Cancel()
    {
        CloseAction?.Invoke();
    }

    #endregion
}
