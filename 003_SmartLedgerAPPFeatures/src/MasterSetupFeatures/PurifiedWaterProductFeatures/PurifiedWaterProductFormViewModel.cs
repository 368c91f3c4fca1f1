/*
 * Backs a form that creates, edits or deletes a purified-water product through ApiService. The
 * constructor starts three unawaited loads: units, categories and a next product code. Product is
 * the shared state. Combo-box selections write their Ids into it, and each loaded list, or a
 * loaded product, picks the selections again from those Ids, so the loads can finish in any order.
 * Each successful save or delete sends a refresh message and then calls CloseAction. Failures end
 * up in ErrorMessage.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Admin.App.Apis; // ApiService အတွက်
using Domain.Features.MasterSetupFeatures.CategoryFeatures;
using Domain.Features.MasterSetupFeatures.ProductUnitFeatures;
using Domain.Features.MasterSetupFeatures.PurifiedWaterProductFeatures;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Shared.Enums;
using SmartLedgerAPP.Services; // IDialogService အတွက်
using SmartLedgerAPP.ViewModels; // ViewModelBase အတွက်
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.PurifiedWaterProductFeatures;

public partial class PurifiedWaterProductFormViewModel : ViewModelBase
{
    /// <summary>
    /// The form binds to this instance, and create and update send it as-is. LoadProductDataAsync
    /// fills it in place instead of replacing it.
    /// </summary>
    [ObservableProperty]
    private PurifiedWaterProductRequestModel _product = new();

    [ObservableProperty]
    private ObservableCollection<UnitLookupResponseModel> _unitList = new();

    [ObservableProperty]
    private UnitLookupResponseModel? _selectedUnit;

    [ObservableProperty]
    private ObservableCollection<CategoryResponseModel> _cateList = new();

    [ObservableProperty]
    private CategoryResponseModel? _selectedCategory;

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    [ObservableProperty]
    private bool _isSaving;

    private readonly ApiService _apiService;
    private readonly IDialogService _dialogService;

    public PurifiedWaterProductFormViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _dialogService = App.Current.Services.GetRequiredService<IDialogService>();

        // These tasks are not awaited, so they can finish in any order, even after
        // LoadProductDataAsync. Each catches its own exceptions, so none escapes the discarded
        // tasks.
        _ = LoadUnitListAsync();
        _ = LoadCategoryListAsync();
        _ = GetNextProductCode();
    }

    /// <summary>
    /// The hosting view sets this. If it is null, the success paths and Cancel leave the form open.
    /// </summary>
    public Action? CloseAction { get; set; }

    private async Task LoadUnitListAsync()
    {
        try
        {
            var result = await _apiService.GetProductUnitDropdownByType(EnumUnitType.PRODUCT.ToString());

            if (result != null && result.IsSuccess && result.Data != null)
            {
                UnitList = new ObservableCollection<UnitLookupResponseModel>(result.Data);
                // Picks SelectedUnit again from Product.UnitId, which is needed when the product
                // loaded before this list arrived.
                SelectCurrentUnit();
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
            var result = await _apiService.GetCategoryDropdownByType(EnumCategoryType.PRODUCT.ToString());

            if (result != null && result.IsSuccess && result.Data != null)
            {
                CateList = new ObservableCollection<CategoryResponseModel>(result.Data);
                SelectCurrentCategory();
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "အမျိုးအစားစာရင်း ဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    private void SelectCurrentUnit()
    {
        // Leaves SelectedUnit alone when there is no UnitId or the list is empty. An Id missing
        // from the list makes FirstOrDefault return null, and if SelectedUnit was set, that change
        // also clears Product.UnitId.
        if (!Product.UnitId.HasValue || UnitList.Count == 0) return;
        SelectedUnit = UnitList.FirstOrDefault(x => x.Id == Product.UnitId);
    }

    private void SelectCurrentCategory()
    {
        if (!Product.CategoryId.HasValue || CateList.Count == 0) return;
        SelectedCategory = CateList.FirstOrDefault(x => x.Id == Product.CategoryId);
    }

    /// <summary>
    /// Runs only when SelectedUnit actually changes and copies its Id into Product, so a null
    /// selection clears UnitId.
    /// </summary>
    partial void OnSelectedUnitChanged(UnitLookupResponseModel? value)
    {
        Product.UnitId = value?.Id;
    }

    /// <summary>
    /// Same sync as for the unit: a null category selection clears Product.CategoryId.
    /// </summary>
    partial void OnSelectedCategoryChanged(CategoryResponseModel? value)
    {
        Product.CategoryId = value?.Id;
    }

    [RelayCommand]
    private async Task CreateProductAsync()
    {
        var validationContext = new ValidationContext(Product);
        // Passing true checks every validation attribute, not just Required ones. The results list
        // is null, so the user sees only the general message.
        if (!Validator.TryValidateObject(Product, validationContext, null, true))
        {
            ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
            return;
        }

        // IsSaving and the cleared error are set only after validation passes. The finally block
        // always resets IsSaving, even when the call throws.
        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.PurifiedWaterProductCreate(Product);

            if (result != null && result.IsSuccess)
            {
                // Tells listeners to reload their product list before the form closes.
                WeakReferenceMessenger.Default.Send(new RefreshPurifiedWaterProductsMessage());
                CloseAction?.Invoke();
            }
            else
            {
                // The server's message comes first. The fallback text is used when the result is
                // null or carries no message.
                ErrorMessage = result?.Message ?? "ထုတ်ကုန်အသစ် သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
    private async Task UpdateProductAsync()
    {
        var validationContext = new ValidationContext(Product);
        if (!Validator.TryValidateObject(Product, validationContext, null, true))
        {
            ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
            return;
        }

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.PurifiedWaterProductUpdate(Product);

            if (result != null && result.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshPurifiedWaterProductsMessage());
                CloseAction?.Invoke();
            }
            else
            {
                // Same handling as create: the server's message wins, otherwise the fallback text.
                ErrorMessage = result?.Message ?? "ထုတ်ကုန်ပြင်ဆင်မှု သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
    private async Task DeleteProductAsync()
    {
        // An Id of zero or less means the product was never saved, for example a new form with Id
        // 0, so there is nothing to delete.
        if (Product == null || Product.Id <= 0)
        {
            ErrorMessage = "ဖျက်သိမ်းရန် ထုတ်ကုန် ID ရှာမတွေ့ပါ။";
            return;
        }

        // If the user declines, the method returns without touching IsSaving or ErrorMessage.
        var isConfirmed = await _dialogService.ConfirmDeleteAsync("ထုတ်ကုန်");
        if (!isConfirmed) return;

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.PurifiedWaterProductDelete(Product.Id);

            if (result != null && result.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshPurifiedWaterProductsMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = result?.Message ?? "ထုတ်ကုန် ဖျက်သိမ်းခြင်း မအောင်မြင်ပါ။";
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

    public async Task LoadProductDataAsync(int productId)
    {
        try
        {
            var result = await _apiService.GetPurifiedWaterProductById(productId);

            if (result != null && result.IsSuccess && result.Data != null)
            {
                // Mapster copies the matching response members onto the existing Product, so
                // bindings keep the same object. The selections are then picked from the copied
                // Ids.
                result.Data.Adapt(Product);

                SelectCurrentUnit();
                SelectCurrentCategory();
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

    /// <summary>
    /// Wraps Product.ProductCode and raises change notices for both ProductCode and Product.
    /// Setting the same value raises nothing.
    /// </summary>
    public string ProductCode
    {
        get => Product.ProductCode;
        set
        {
            if (Product.ProductCode != value)
            {
                Product.ProductCode = value;
                OnPropertyChanged(nameof(ProductCode));
                OnPropertyChanged(nameof(Product));
            }
        }
    }

    public async Task GetNextProductCode()
    {
        try
        {
            var result = await _apiService.GetNextSerialCode("WP");
            // Checked after the await: if a product with Id above 0 loaded in the meantime, for
            // example Id 7, the fetched code is dropped so the edited product keeps its own code.
            if (Product.Id > 0) return;
            if (result != null && result.IsSuccess && result.Data != null)
            {
                Product.ProductCode = result.Data;
                OnPropertyChanged(nameof(ProductCode));
                OnPropertyChanged(nameof(Product));
            }
            else
            {
                // A failed request for the next code shows the server's message, or the fallback
                // text when there is none.
                ErrorMessage = result?.Message ?? "ကုဒ်အသစ်ရယူခြင်း မအောင်မြင်ပါ။";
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
        CloseAction?.Invoke();
    }
}
