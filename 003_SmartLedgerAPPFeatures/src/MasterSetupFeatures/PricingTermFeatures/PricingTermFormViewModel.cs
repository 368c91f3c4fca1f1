/*
 * Backs a form that creates, edits or deletes a pricing term, keeping one PricingTermRequestModel
 * as the shared state that every command sends to ApiService. The product and unit dropdown lists
 * load in the background from the constructor, and an edit screen may also call
 * LoadPricingTermDataAsync; whichever finishes last calls SelectCurrentLookups, so the two can
 * arrive in either order. Selection changes and nullable price inputs are copied into the model as
 * they happen. Each command that succeeds broadcasts RefreshPricingTermsMessage and then calls
 * CloseAction, which the hosting view must set.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.MasterSetupFeatures.PricingTermFeatures;
using Domain.Features.MasterSetupFeatures.ProductUnitFeatures;
using Domain.Features.MasterSetupFeatures.PurifiedWaterProductFeatures;
using Admin.App.Apis;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Shared.Enums;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.PricingTermFeatures;

public partial class PricingTermFormViewModel : ViewModelBase
{
    [ObservableProperty]
    private PricingTermRequestModel _pricingTerm = new();

    [ObservableProperty]
    private ObservableCollection<ProductLookupResponseModel> _productList = new();

    [ObservableProperty]
    private ObservableCollection<UnitLookupResponseModel> _unitList = new();

    [ObservableProperty]
    private ProductLookupResponseModel? _selectedProduct;

    [ObservableProperty]
    private UnitLookupResponseModel? _selectedUnit;

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    [ObservableProperty]
    private bool _isSaving;

    /// <summary>
    /// Both services are resolved from the application's service container rather than injected, so
    /// the constructor has no parameters.
    /// </summary>
    private readonly ApiService _apiService;
    private readonly IDialogService _dialogService;

    public PricingTermFormViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _dialogService = App.Current.Services.GetRequiredService<IDialogService>();

        // Defaults a new term to today; a loaded term overwrites this.
        PricingTerm.EffectiveDate = DateOnly.FromDateTime(DateTime.Today);

        // The returned task is not awaited, so the constructor returns before the lists arrive and
        // any failure is reported through ErrorMessage.
        LoadLookupsAsync();
    }

    public Action? CloseAction { get; set; }

    /// <summary>
    /// Bridges the DateOnly on the model to a picker control. The getter builds midnight of that
    /// date with the local offset. A null from the picker is ignored, so clearing the control keeps
    /// the previous date.
    /// </summary>
    public DateTimeOffset? EffectiveDateOffset
    {
        get => new DateTimeOffset(PricingTerm.EffectiveDate.ToDateTime(TimeOnly.MinValue));
        set
        {
            if (value.HasValue)
            {
                PricingTerm.EffectiveDate = DateOnly.FromDateTime(value.Value.Date);
                OnPropertyChanged(nameof(EffectiveDateOffset));
            }
        }
    }

    private decimal? _originalPriceInput;
    /// <summary>
    /// The nullable value keeps an empty field empty in the UI, while the model gets 0 for null;
    /// for example, clearing the field sets OriginalPrice to 0. The setter raises no change
    /// notification of its own. The three price inputs below follow the same pattern.
    /// </summary>
    public decimal? OriginalPriceInput
    {
        get => _originalPriceInput;
        set
        {
            _originalPriceInput = value;
            PricingTerm.OriginalPrice = value ?? 0;
        }
    }

    private decimal? _retailPriceInput;
    public decimal? RetailPriceInput
    {
        get => _retailPriceInput;
        set
        {
            _retailPriceInput = value;
            PricingTerm.RetailPrice = value ?? 0;
        }
    }

    private decimal? _wholesalePriceInput;
    public decimal? WholesalePriceInput
    {
        get => _wholesalePriceInput;
        set
        {
            _wholesalePriceInput = value;
            PricingTerm.WholesalePrice = value ?? 0;
        }
    }

    private decimal? _distributionPriceInput;
    public decimal? DistributionPriceInput
    {
        get => _distributionPriceInput;
        set
        {
            _distributionPriceInput = value;
            PricingTerm.DistributionPrice = value ?? 0;
        }
    }

    /// <summary>
    /// Both requests start before either is awaited, so they run concurrently. A response that is
    /// null, unsuccessful or has no data leaves that list as it was without setting an error.
    /// </summary>
    private async Task LoadLookupsAsync()
    {
        try
        {
            var productTask = _apiService.GetPurifiedWaterProductLookup();
            var unitTask = _apiService.GetProductUnitDropdownByType(EnumUnitType.PRODUCT.ToString());

            await Task.WhenAll(productTask, unitTask);

            var productResponse = await productTask;
            var unitResponse = await unitTask;

            if (productResponse != null && productResponse.IsSuccess && productResponse.Data != null)
            {
                ProductList = new ObservableCollection<ProductLookupResponseModel>(productResponse.Data);
            }

            if (unitResponse != null && unitResponse.IsSuccess && unitResponse.Data != null)
            {
                UnitList = new ObservableCollection<UnitLookupResponseModel>(unitResponse.Data);
            }

            // Runs after the lists are filled so that a term loaded earlier gets its product and
            // unit shown as selected.
            SelectCurrentLookups();
        }
        catch (Exception ex)
        {
            ErrorMessage = "Dropdown စာရင်း ဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    /// <summary>
    /// An id of 0 means nothing is chosen yet, so no lookup is done. If the id is not in the list,
    /// the selection becomes null.
    /// </summary>
    private void SelectCurrentLookups()
    {
        if (PricingTerm.ProductId > 0 && ProductList.Count > 0)
        {
            SelectedProduct = ProductList.FirstOrDefault(x => x.Id == PricingTerm.ProductId);
        }

        if (PricingTerm.UnitId > 0 && UnitList.Count > 0)
        {
            SelectedUnit = UnitList.FirstOrDefault(x => x.Id == PricingTerm.UnitId);
        }
    }

    /// <summary>
    /// Keeps the model id in step with the dropdown; clearing the selection writes 0, which
    /// ValidateForm then rejects.
    /// </summary>
    partial void OnSelectedProductChanged(ProductLookupResponseModel? value)
    {
        PricingTerm.ProductId = value?.Id ?? 0;
    }

    partial void OnSelectedUnitChanged(UnitLookupResponseModel? value)
    {
        PricingTerm.UnitId = value?.Id ?? 0;
    }

    /// <summary>
    /// IsSaving is raised only after validation passes and is always reset in finally. On failure
    /// the server message is shown, or a fixed text if the response is null.
    /// </summary>
    [RelayCommand]
    private async Task CreatePricingTermAsync()
    {
        if (!ValidateForm()) return;

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var response = await _apiService.PricingTermCreate(PricingTerm);
            if (response != null && response.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshPricingTermsMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = response?.Message ?? "ဈေးနှုန်းသတ်မှတ်ချက်အသစ် သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
    /// Same flow as create, but sends the whole model including the Id that
    /// LoadPricingTermDataAsync copied in.
    /// </summary>
    [RelayCommand]
    private async Task UpdatePricingTermAsync()
    {
        if (!ValidateForm()) return;

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var response = await _apiService.PricingTermUpdate(PricingTerm);
            if (response != null && response.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshPricingTermsMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = response?.Message ?? "ဈေးနှုန်းသတ်မှတ်ချက် ပြင်ဆင်မှု သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
    private async Task DeletePricingTermAsync()
    {
        // The id check comes before the confirmation dialog, so an unsaved term never prompts.
        if (PricingTerm is null || PricingTerm.Id <= 0)
        {
            ErrorMessage = "ဖျက်သိမ်းရန် ဈေးနှုန်းသတ်မှတ်ချက် ID ရှာမတွေ့ပါ။";
            return;
        }

        bool confirmed = await _dialogService.ConfirmDeleteAsync("ဈေးနှုန်းသတ်မှတ်ချက်");
        // A declined confirmation returns before IsSaving or ErrorMessage is touched.
        if (!confirmed) return;

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var response = await _apiService.PricingTermDelete(PricingTerm.Id);
            if (response != null && response.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshPricingTermsMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = response?.Message ?? "ဈေးနှုန်းသတ်မှတ်ချက် ဖျက်သိမ်းခြင်း မအောင်မြင်ပါ။";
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
    /// Called by the view for an existing term, separately from the constructor.
    /// </summary>
    public async Task LoadPricingTermDataAsync(int pricingTermId)
    {
        try
        {
            var response = await _apiService.GetPricingTermById(pricingTermId);
            if (response != null && response.IsSuccess && response.Data != null)
            {
                // Adapt copies the values into the existing PricingTerm instance instead of
                // replacing it, so the generated PricingTerm property raises no change event.
                response.Data.Adapt(PricingTerm);

                // Writes the backing fields directly, because the setters would write the same
                // values back into the model.
                _originalPriceInput = PricingTerm.OriginalPrice;
                _retailPriceInput = PricingTerm.RetailPrice;
                _wholesalePriceInput = PricingTerm.WholesalePrice;
                _distributionPriceInput = PricingTerm.DistributionPrice;

                // Raised by hand because the model was changed in place and the bound wrapper
                // properties would otherwise show stale values.
                OnPropertyChanged(nameof(EffectiveDateOffset));
                OnPropertyChanged(nameof(OriginalPriceInput));
                OnPropertyChanged(nameof(RetailPriceInput));
                OnPropertyChanged(nameof(WholesalePriceInput));
                OnPropertyChanged(nameof(DistributionPriceInput));

                SelectCurrentLookups();
            }
            else
            {
                ErrorMessage = response?.Message ?? "အချက်အလက်များ ရှာမတွေ့ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    private bool ValidateForm()
    {
        // validateAllProperties is true, so all data-annotation attributes are checked, not only
        // Required. The error list is discarded, and one generic message covers every failure,
        // including a ProductId or UnitId of 0.
        var validationContext = new System.ComponentModel.DataAnnotations.ValidationContext(PricingTerm);
        if (!System.ComponentModel.DataAnnotations.Validator.TryValidateObject(PricingTerm, validationContext, null, true) || 
            PricingTerm.ProductId <= 0 || 
            PricingTerm.UnitId <= 0)
        {
            ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
            return false;
        }

        return true;
    }

    /// <summary>
    /// Closes without sending a refresh message, since nothing was saved.
    /// </summary>
    [RelayCommand]
    private void Cancel()
    {
        CloseAction?.Invoke();
    }
}
