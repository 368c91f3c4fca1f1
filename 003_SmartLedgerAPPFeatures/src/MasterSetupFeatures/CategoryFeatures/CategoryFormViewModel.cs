/*
 * Backs a category form that creates, updates or deletes a category through the API service, and
 * can prefill itself from a stored record or a newly issued code. Each command checks the shared
 * Category object, sets IsSaving around the call, and on success broadcasts
 * RefreshCategoriesMessage and then runs CloseAction. Failures stay inside the methods: a server
 * message, a fixed fallback text or the exception message is put into ErrorMessage.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.MasterSetupFeatures.CategoryFeatures;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Shared.Enums;
using Shared.Extensions;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;
using System.ComponentModel.DataAnnotations;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.CategoryFeatures;

public partial class CategoryFormViewModel : ViewModelBase
{
    /// <summary>
    /// Built from the enum once per instance, giving a type picker a ready list of items to bind
    /// to.
    /// </summary>
    public List<EnumItemModel<EnumCategoryType>> CategoryTypes { get; } = EnumExtensions.ToList<EnumCategoryType>();

    [ObservableProperty]
    private CategoryRequestModel _category = new();

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    [ObservableProperty]
    private bool _isSaving;

    private readonly InjectService _injectService;
    private readonly ApiService _apiService;
    private readonly IDialogService _dialogService;

    /// <summary>
    /// Dependencies come from the application's service provider, so the view model can be created
    /// with no arguments; GetRequiredService throws if a service is not registered.
    /// </summary>
    public CategoryFormViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _dialogService = App.Current.Services.GetRequiredService<IDialogService>();
        _injectService = App.Current.Services.GetRequiredService<InjectService>();
    }


    /// <summary>
    /// Set by the hosting view; each successful command and Cancel invoke it, and while it is null
    /// nothing closes.
    /// </summary>
    public Action? CloseAction { get; set; }

    [RelayCommand]
    private async Task CreateCategoryAsync()
    {
        // Checks every data annotation on the request, not only Required ones; if any fails, no
        // API call is made and a fixed message is shown.
        var validationContext = new ValidationContext(Category!);
        if (!Validator.TryValidateObject(Category!, validationContext, null, validateAllProperties: true))
        {
            ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
            return;
        }

        // Raised before the call and reset in finally, so it returns to false after success,
        // server failure and exception alike.
        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var response = await _apiService.CategoryCreate(Category);
            // A null response and IsSuccess false both reach the else branch, where the server's
            // Message is preferred over the fixed fallback.
            if (response != null && response.IsSuccess)
            {
                // Sent before closing, so subscribers such as a category list can reload while the
                // form goes away.
                WeakReferenceMessenger.Default.Send(new RefreshCategoriesMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = response?.Message ?? "အမျိုးအစားအသစ် သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
    private async Task UpdateCategoryAsync()
    {
        var validationContext = new ValidationContext(Category!);
        if (!Validator.TryValidateObject(Category!, validationContext, null, validateAllProperties: true))
        {
            ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
            return;
        }

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            // Same flow as creation with a different endpoint; the record's identity travels
            // inside Category.
            var response = await _apiService.CategoryUpdate(Category);
            if (response != null && response.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshCategoriesMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = response?.Message ?? "အမျိုးအစားပြင်ဆင်မှု သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
    private async Task DeleteCategoryAsync()
    {
        // An Id of 0 or less marks a category that was never saved; this check runs before the
        // confirmation dialog is shown.
        if (Category == null || Category.Id <= 0)
        {
            ErrorMessage = "ဖျက်သိမ်းရန် ကုန်ပစ္စည်းအမျိုးအစား ID ရှာမတွေ့ပါ။";
            return;
        }

        var isConfirmed = await _dialogService.ConfirmDeleteAsync("ကုန်ပစ္စည်းအမျိုးအစား");
        // Declining returns before IsSaving or ErrorMessage change.
        if (!isConfirmed) return;

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var response = await _apiService.CategoryDelete(Category.Id);
            if (response != null && response.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshCategoriesMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = response?.Message ?? "ကုန်ပစ္စည်းအမျိုးအစား ဖျက်သိမ်းခြင်း မအောင်မြင်ပါ။";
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
    /// Unlike the commands, this neither sets IsSaving nor clears an earlier ErrorMessage.
    /// </summary>
    public async Task LoadCategoryDataAsync(int categoryId)
    {
        try
        {
            var response = await _apiService.GetCategoryById(categoryId);
            if (response != null && response.IsSuccess && response.Data != null)
            {
                // Mapster copies the fetched fields onto the existing Category instance instead of
                // replacing it, so the Category property raises no change notification and other
                // references to the object stay valid.
                response.Data.Adapt(Category!);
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

    /// <summary>
    /// Requests the next serial code under the "CAT" key and writes it into CateCode; on failure
    /// CateCode keeps its previous value.
    /// </summary>
    public async Task GetNextCategoryCode()
    {
        try
        {
            var response = await _apiService.GetNextSerialCode("CAT");
            if (response != null && response.IsSuccess && response.Data != null)
            {
                Category!.CateCode = response.Data;
            }
            else
            {
                ErrorMessage = response?.Message ?? "ကုဒ်အသစ်ရယူခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    /// <summary>
    /// Closes without saving and without sending a refresh message.
    /// </summary>
    [RelayCommand]
    private void Cancel() => CloseAction?.Invoke();
}
