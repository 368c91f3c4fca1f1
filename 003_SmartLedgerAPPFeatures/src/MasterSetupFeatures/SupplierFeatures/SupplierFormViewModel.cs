/*
 * A view model for a supplier create, edit and delete form that keeps a SupplierRequestModel in
 * step with form selections and sends it through ApiService. The constructor starts loading the
 * supplier category list; the caller then runs InitializeForCreateAsync for a new supplier or
 * LoadSupplierDataAsync for an existing one. Both the category load and the supplier load end in
 * SyncSelectedCategories, so the chosen categories appear whichever finishes last. The save and
 * delete commands copy the selections into the model, run the API call, broadcast
 * RefreshSuppliersMessage and close through CloseAction on success. Failures are shown through
 * ErrorMessage.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.MasterSetupFeatures.CategoryFeatures;
using Domain.Features.MasterSetupFeatures.ExchangeRateFeatures;
using Domain.Features.MasterSetupFeatures.SupplierFeatures;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Shared.Enums;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using SmartLedgerAPP.ViewModels;
using SmartLedgerAPP.Services;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.SupplierFeatures;

public partial class SupplierFormViewModel : ViewModelBase
{
    [ObservableProperty]
    private SupplierRequestModel _supplier = new SupplierRequestModel();

    [ObservableProperty]
    private string _errorMessage = string.Empty;
    [ObservableProperty]
    private bool _isSaving;

    [ObservableProperty]
    private ObservableCollection<CategoryResponseModel> _cateList = new ObservableCollection<CategoryResponseModel>();

    [ObservableProperty]
    private CategoryResponseModel? _selectedCategoryToAdd;

    /// <summary>
    /// Categories chosen for the supplier; their Ids become SupplyCategoryIds when
    /// ApplySelectionsToRequest runs before a save.
    /// </summary>
    public ObservableCollection<CategoryResponseModel> SelectedCategories { get; } =
        new ObservableCollection<CategoryResponseModel>();

    [ObservableProperty]
    private string? _categorySearchText;

    /// <summary>
    /// Computed, so it only updates because the constructor raises a change for it on every
    /// CollectionChanged of SelectedCategories.
    /// </summary>
    public bool HasSelectedCategories => SelectedCategories.Count > 0;

    public ObservableCollection<string> Currencies { get; } =
        new ObservableCollection<string> { "MMK", "USD" };

    [ObservableProperty]
    private string? _selectedCurrency;

    private decimal? _exchangeRateInput;

    /// <summary>
    /// Writes each value straight into Supplier.ExchangeRate as well, so the request never waits
    /// for a separate copy step. Setting it to null clears the supplier's rate too.
    /// </summary>
    public decimal? ExchangeRateInput
    {
        get => _exchangeRateInput;
        set
        {
            _exchangeRateInput = value;
            Supplier.ExchangeRate = value;
            OnPropertyChanged();
        }
    }

    private const string StatusActive = "အသက်ဝင်";
    private const string StatusInactive = "ရပ်နား";

    public ObservableCollection<string> StatusOptions { get; } =
        new ObservableCollection<string> { StatusActive, StatusInactive };

    [ObservableProperty]
    private string _selectedStatus = StatusActive;

    private readonly ApiService _apiService;
    private readonly IDialogService _dialogService;

    public SupplierFormViewModel()
    {
        // Services come from the application container, so the container must be built before this
        // view model is constructed.
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _dialogService = App.Current.Services.GetRequiredService<IDialogService>();

        SelectedCategories.CollectionChanged += (_, _) => OnPropertyChanged(nameof(HasSelectedCategories));

        // Not awaited, so the constructor returns before categories arrive. Failures are caught
        // inside and only set ErrorMessage.
        LoadCategoryListAsync();
    }

    /// <summary>
    /// Set by whoever opens the form; it is invoked with a null check, so an unset action simply
    /// leaves the form open.
    /// </summary>
    public Action? CloseAction { get; set; }

    public async Task InitializeForCreateAsync()
    {
        // Both requests run at the same time and each may set ErrorMessage on failure, so when
        // both fail the message is from whichever fails last.
        await Task.WhenAll(
            GetNextSupplierCodeAsync(),
            PrefillActiveExchangeRateAsync()
        );
    }

    private async Task GetNextSupplierCodeAsync()
    {
        try
        {
            var res = await _apiService.GetNextSerialCode("SUP");
            if (res != null && res.IsSuccess && res.Data != null)
            {
                Supplier.SupplierCode = res.Data;
                // Raised for Supplier as a whole, because setting SupplierCode on the nested model
                // does not notify this view model's bindings by itself.
                OnPropertyChanged(nameof(Supplier));
            }
            else
            {
                ErrorMessage = res?.Message ?? "ကုဒ်အသစ်ရယူခြင်း မအောင်မြင်ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    private async Task PrefillActiveExchangeRateAsync()
    {
        try
        {
            var res = await _apiService.ExchangeRateList();
            if (res == null || !res.IsSuccess || res.Data == null)
                return;

            var today = DateOnly.FromDateTime(DateTime.Today);
            // A rate counts as active if it has started and has no end date, or ends today or
            // later. For example, a rate that started 10 days ago with no end and one that started
            // 3 days ago and ends tomorrow both qualify, and the later start wins.
            var active = res.Data
                .Where(x => x.StartDate <= today && (x.EndDate == null || x.EndDate >= today))
                .OrderByDescending(x => x.StartDate)
                .FirstOrDefault();

            // When no rate is active this sets null and clears any earlier rate.
            ExchangeRateInput = active?.Rate;
        }
        catch (Exception ex)
        {
            ErrorMessage = "ငွေလဲနှုန်း ဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    [RelayCommand]
    private void AddCategory()
    {
        var category = SelectedCategoryToAdd;
        if (category == null)
        {
            return;
        }

        // Compares by Id rather than by reference, so picking the same category twice adds it only
        // once.
        if (SelectedCategories.All(x => x.Id != category.Id))
        {
            SelectedCategories.Add(category);
        }

        // Resets the picker and search text so the next addition starts from empty.
        SelectedCategoryToAdd = null;
        CategorySearchText = null;
    }

    [RelayCommand]
    private void RemoveCategory(CategoryResponseModel? category)
    {
        if (category == null)
        {
            return;
        }

        SelectedCategories.Remove(category);
    }

    private void ApplySelectionsToRequest()
    {
        Supplier.SupplyCategoryIds = SelectedCategories
            .Select(x => x.Id)
            .ToList();

        Supplier.PaymentCurrency = SelectedCurrency;

        // Any status other than StatusInactive counts as active.
        Supplier.IsActive = SelectedStatus != StatusInactive;
    }

    [RelayCommand]
    private async Task CreateSupplierAsync()
    {
        ApplySelectionsToRequest();
        var validationContext = new ValidationContext(Supplier);

        // Passing true checks every validation attribute on the model, not only required fields.
        // The results are discarded, so the user sees only the general message.
        bool isValid = Validator.TryValidateObject(Supplier, validationContext, null, true);

        if (!isValid)
        {
            ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
            return;
        }

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.SupplierCreate(Supplier);
            if (result != null && result.IsSuccess)
            {
                // Sent through the weak messenger so any view registered for this message reloads
                // its supplier list before the form closes.
                WeakReferenceMessenger.Default.Send(new RefreshSuppliersMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = result?.Message ?? "ပေးသွင်းသူအသစ် သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
    private async Task UpdateSupplierAsync()
    {
        ApplySelectionsToRequest();
        var validationContext = new ValidationContext(Supplier);

        bool isValid = Validator.TryValidateObject(Supplier, validationContext, null, true);

        if (!isValid)
        {
            ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
            return;
        }

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.SupplierUpdate(Supplier);
            if (result != null && result.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshSuppliersMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = result?.Message ?? "ပေးသွင်းသူ ပြင်ဆင်မှု သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
    private async Task DeleteSupplierAsync()
    {
        // An Id of zero or less means the supplier was never loaded from the server, so there is
        // nothing to delete.
        if (Supplier == null || Supplier.Id <= 0)
        {
            ErrorMessage = "ဖျက်သိမ်းရန် ပေးသွင်းသူ ID ရှာမတွေ့ပါ။";
            return;
        }

        // Cancelling the confirmation returns quietly without changing ErrorMessage or IsSaving.
        if (!await _dialogService.ConfirmDeleteAsync("ပေးသွင်းသူ"))
            return;

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.SupplierDelete(Supplier.Id);
            if (result != null && result.IsSuccess)
            {
                WeakReferenceMessenger.Default.Send(new RefreshSuppliersMessage());
                CloseAction?.Invoke();
            }
            else
            {
                ErrorMessage = result?.Message ?? "ပေးသွင်းသူ ဖျက်သိမ်းခြင်း မအောင်မြင်ပါ။";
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

    public async Task LoadSupplierDataAsync(int supplierId)
    {
        try
        {
            var res = await _apiService.GetSupplierById(supplierId);
            if (res != null && res.IsSuccess && res.Data != null)
            {
                // Adapt copies the response onto the existing Supplier instance instead of
                // replacing it, so the object the form is bound to stays the same.
                res.Data.Adapt(Supplier);
                // The response carries category links rather than plain Ids, so the Ids are taken
                // from each link's CategoryId.
                Supplier.SupplyCategoryIds = res.Data.SupplyCategories.Select(c => c.CategoryId).ToList();
                // These assignments sync the picker controls with the loaded model. Their setters
                // and change hooks write the same values back into Supplier, so nothing changes in
                // the model.
                ExchangeRateInput = Supplier.ExchangeRate;
                SelectedStatus = Supplier.IsActive ? StatusActive : StatusInactive;
                SelectedCurrency = Supplier.PaymentCurrency;
                SyncSelectedCategories();
            }
            else
            {
                ErrorMessage = res?.Message ?? "အချက်အလက်များ ရှာမတွေ့ပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    private async Task LoadCategoryListAsync()
    {
        try
        {
            var res = await _apiService.GetCategoryDropdownByType(EnumCategoryType.Supplier.ToString());
            if (res != null && res.IsSuccess && res.Data != null)
            {
                CateList = new ObservableCollection<CategoryResponseModel>(res.Data);
                // Runs again here in case the supplier data was loaded before this list arrived.
                SyncSelectedCategories();
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "အမျိုးအစားစာရင်း ဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    private void SyncSelectedCategories()
    {
        // Returns without clearing when either side is empty, because matching is impossible until
        // both the list and the Ids are present. A supplier with no Ids therefore keeps its
        // current selection.
        if (!CateList.Any() || Supplier.SupplyCategoryIds.Count == 0)
        {
            return;
        }

        SelectedCategories.Clear();
        foreach (int id in Supplier.SupplyCategoryIds)
        {
            // Ids missing from CateList are skipped, so categories outside the loaded list are
            // dropped from the displayed selection.
            var category = CateList.FirstOrDefault(x => x.Id == id);
            if (category != null && SelectedCategories.All(x => x.Id != id))
            {
                SelectedCategories.Add(category);
            }
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        CloseAction?.Invoke();
    }

    /// <summary>
    /// Generated toolkit hook that keeps Supplier.PaymentCurrency current on every change, not just
    /// at save time.
    /// </summary>
    partial void OnSelectedCurrencyChanged(string? value)
    {
        Supplier.PaymentCurrency = value;
    }

    partial void OnSelectedStatusChanged(string value)
    {
        Supplier.IsActive = value != StatusInactive;
    }
}
