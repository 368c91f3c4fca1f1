/*
 * Backs a create/edit dialog for one raw-material issue record, keeping the selected category, raw
 * material, product and staff in step with the request model that is sent to the API. The view
 * binds to the `Selected*` properties; their change handlers copy IDs into `Issue`, narrow the
 * raw-material list by category, and load the material's stock balance. Quantity text setters and
 * the stock fetch both end in `RaiseQuantityStateChanged`, which recomputes the remaining balance
 * and the stock warning and re-evaluates whether Save is enabled. Callers run
 * `InitializeForCreateAsync` or `InitializeForEditAsync` first, and the dialog closes through
 * `CloseAction`.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.InventoryFeatures.RawMaterialIssueFeatures;
using Domain.Features.MasterSetupFeatures.CategoryFeatures;
using Domain.Features.MasterSetupFeatures.PurifiedWaterProductFeatures;
using Domain.Features.MasterSetupFeatures.RawMaterialFeatures;
using Domain.Features.StaffPayrollFeatures.StaffFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared.Enums;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Admin.App.Apis;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;

namespace SmartLedgerAPP.Features.InventoryFeatures.RawMaterialIssueFeatures;

public partial class RawMaterialIssueDialogViewModel : ViewModelBase
{
    private readonly ApiService _apiService;
    private readonly IDialogService _dialogService;

    /// <summary>
    /// Raw material and quantity of the record as loaded for editing, used to add that quantity
    /// back when stock for the same material is fetched.
    /// </summary>
    private int _originalRawMaterialId;
    private decimal _originalIssuedQuantity;
    /// <summary>
    /// Stock available for the selected material; it stays 0 until a fetch succeeds, so any
    /// positive issued quantity shows a warning until then.
    /// </summary>
    private decimal _currentStockBalance;
    /// <summary>
    /// True while an edit record is being applied, so the category and raw-material change handlers
    /// do not clear or overwrite each other's loaded values.
    /// </summary>
    private bool _isLoadingEditRecord;

    [ObservableProperty]
    private RawMaterialIssueRequestModel _issue = new();

    [ObservableProperty]
    private string _issueNo = string.Empty;

    [ObservableProperty]
    private CategoryResponseModel? _selectedCategory;

    [ObservableProperty]
    private RawMaterialResponseModel? _selectedRawMaterial;

    [ObservableProperty]
    private ProductLookupResponseModel? _selectedProduct;

    [ObservableProperty]
    private StaffLookupResponseModel? _selectedRequestedBy;

    [ObservableProperty]
    private StaffLookupResponseModel? _selectedIssuedBy;

    [ObservableProperty]
    private string _rawMaterialCode = string.Empty;

    [ObservableProperty]
    private string _rawMaterialUnit = string.Empty;

    [ObservableProperty]
    private decimal _remainingQuantity;

    [ObservableProperty]
    private bool _isSaving;

    [ObservableProperty]
    private bool _isEditMode;

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    public ObservableCollection<CategoryResponseModel> Categories { get; } = new();

    public ObservableCollection<RawMaterialResponseModel> RawMaterials { get; } = new();

    /// <summary>
    /// Subset of `RawMaterials` for the selected category, plus the currently selected material if
    /// it falls outside that category.
    /// </summary>
    public ObservableCollection<RawMaterialResponseModel> FilteredRawMaterials { get; } = new();

    public ObservableCollection<ProductLookupResponseModel> Products { get; } = new();

    public ObservableCollection<StaffLookupResponseModel> StaffOptions { get; } = new();

    public RawMaterialIssueDialogViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _dialogService = App.Current.Services.GetRequiredService<IDialogService>();
        Issue.IssueDate = DateOnly.FromDateTime(DateTime.Today);
    }

    /// <summary>
    /// Called with true after a successful save or delete, or with false on cancel.
    /// </summary>
    public Action<bool>? CloseAction { get; set; }

    public string DialogTitle => IsEditMode ? "ကုန်ကြမ်းထုတ်ယူမှု ပြင်ဆင်ခြင်း" : "ကုန်ကြမ်းထုတ်ယူမှု အသစ်ထည့်ခြင်း";

    public string SubmitButtonText => IsEditMode ? "ပြင်ဆင်မည်" : "သိမ်းမည်";

    /// <summary>
    /// Example: balance 50 and issued 60 gives true, which also disables Save through `CanSave`.
    /// </summary>
    public bool HasStockWarning => Issue.IssuedQuantity > _currentStockBalance;

    public string StockWarning => HasStockWarning
        ? "ထုတ်ယူသည့် ပမာဏသည် ကျန်ရှိ ပမာဏထက် ကျော်လွန်နေပါသည်။"
        : string.Empty;

    public string RequiredQuantityText
    {
        get => FormatQuantity(Issue.RequiredQuantity);
        // The parsed value is compared rather than the text, so retyping "1,000" over "1000"
        // raises nothing.
        set
        {
            var parsed = ParseQuantity(value);
            if (Issue.RequiredQuantity == parsed)
                return;

            Issue.RequiredQuantity = parsed;
            OnPropertyChanged(nameof(RequiredQuantityText));
            RaiseQuantityStateChanged();
        }
    }

    public string IssuedQuantityText
    {
        get => FormatQuantity(Issue.IssuedQuantity);
        set
        {
            var parsed = ParseQuantity(value);
            if (Issue.IssuedQuantity == parsed)
                return;

            Issue.IssuedQuantity = parsed;
            OnPropertyChanged(nameof(IssuedQuantityText));
            RaiseQuantityStateChanged();
        }
    }

    public string? Remark
    {
        get => Issue.Remark;
        set
        {
            if (Issue.Remark == value)
                return;

            Issue.Remark = value;
            OnPropertyChanged(nameof(Remark));
        }
    }

    public DateTime IssueDate
    {
        // An unset `DateOnly` reads back as today for binding, while `Issue.IssueDate` itself
        // stays default and still fails validation.
        get => Issue.IssueDate == default ? DateTime.Today : Issue.IssueDate.ToDateTime(TimeOnly.MinValue);
        set
        {
            Issue.IssueDate = DateOnly.FromDateTime(value);
            OnPropertyChanged(nameof(IssueDate));
            OnPropertyChanged(nameof(SelectedIssueDate));
            SaveCommand.NotifyCanExecuteChanged();
        }
    }

    public DateTimeOffset? SelectedIssueDate
    {
        // Null for an unset date lets the date picker show empty; a set value goes through
        // `IssueDate` so both properties stay in sync.
        get => Issue.IssueDate == default(DateOnly)
            ? null
            : new DateTimeOffset(IssueDate);
        set
        {
            if (value.HasValue)
            {
                IssueDate = value.Value.DateTime;
            }
            else
            {
                // Clearing the picker sets the model date to default directly, because the
                // `IssueDate` setter cannot store an empty date.
                Issue.IssueDate = default;
                OnPropertyChanged(nameof(SelectedIssueDate));
                OnPropertyChanged(nameof(IssueDate));
                SaveCommand.NotifyCanExecuteChanged();
            }
        }
    }

    public async Task InitializeForCreateAsync()
    {
        await LoadDropdownsAsync();
    }

    /// <summary>
    /// Lists are loaded before the record is fetched so that the IDs in the record can be matched
    /// against the loaded options.
    /// </summary>
    public async Task InitializeForEditAsync(int issueId)
    {
        IsEditMode = true;
        _isLoadingEditRecord = true;
        await LoadDropdownsAsync();

        try
        {
            var result = await _apiService.GetRawMaterialIssueById(issueId);
            if (result is not { IsSuccess: true, Data: not null })
            {
                ErrorMessage = result?.Message ?? "အချက်အလက်များ ရှာမတွေ့ပါ။";
                return;
            }

            var data = result.Data;
            _originalRawMaterialId = data.RawMaterialId;
            _originalIssuedQuantity = data.IssuedQuantity;

            // `Issue` is replaced before any selection is set, so the selection handlers write
            // their IDs into this new model and the stock fetch reads its issued quantity.
            Issue = new RawMaterialIssueRequestModel
            {
                Id = data.Id,
                IssueNo = data.IssueNo,
                IssueDate = data.IssueDate,
                RawMaterialCategoryId = data.RawMaterialCategoryId,
                RawMaterialId = data.RawMaterialId,
                ProductId = data.ProductId,
                RequiredQuantity = data.RequiredQuantity,
                IssuedQuantity = data.IssuedQuantity,
                RequestedByStaffId = data.RequestedByStaffId,
                IssuedByStaffId = data.IssuedByStaffId,
                Remark = data.Remark
            };

            IssueNo = data.IssueNo;
            // Setting the category refilters the list; because the loading flag is on, the raw
            // material is not cleared even if its category differs.
            SelectedCategory = Categories.FirstOrDefault(x => x.Id == data.RawMaterialCategoryId);
            FilterRawMaterials();
            // Falls back to the full list when the record's material is not in the filtered list.
            // Selecting it starts a stock fetch that already sees `_originalRawMaterialId` and so
            // adds the original quantity back.
            SelectedRawMaterial = FilteredRawMaterials.FirstOrDefault(x => x.Id == data.RawMaterialId)
                ?? RawMaterials.FirstOrDefault(x => x.Id == data.RawMaterialId);
            SelectedProduct = Products.FirstOrDefault(x => x.Id == data.ProductId);
            SelectedRequestedBy = StaffOptions.FirstOrDefault(x => x.Id == data.RequestedByStaffId);
            SelectedIssuedBy = data.IssuedByStaffId.HasValue
                ? StaffOptions.FirstOrDefault(x => x.Id == data.IssuedByStaffId.Value)
                : null;

            // `Issue` was replaced, so every wrapper property that reads from it is raised again
            // so that the bound fields refresh.
            OnPropertyChanged(nameof(Issue));
            OnPropertyChanged(nameof(IssueDate));
            OnPropertyChanged(nameof(SelectedIssueDate));
            OnPropertyChanged(nameof(RequiredQuantityText));
            OnPropertyChanged(nameof(IssuedQuantityText));
            OnPropertyChanged(nameof(Remark));
            RaiseQuantityStateChanged();
        }
        catch (Exception ex)
        {
            ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
        finally
        {
            _isLoadingEditRecord = false;
        }
    }

    /// <summary>
    /// The four lookups are requested at the same time and awaited together; a fault in any of them
    /// lands in the catch and leaves the lists unchanged.
    /// </summary>
    private async Task LoadDropdownsAsync()
    {
        try
        {
            var categoryTask = _apiService.GetCategoryDropdownByType(EnumCategoryType.RAW.ToString());
            var rawMaterialTask = _apiService.RawMaterialList();
            var productTask = _apiService.GetPurifiedWaterProductLookup();
            var staffTask = _apiService.GetStaffLookup();

            await Task.WhenAll(categoryTask, rawMaterialTask, productTask, staffTask);

            // Each list is cleared even when its call reports failure, so an unsuccessful lookup
            // leaves that dropdown empty and sets no error message.
            Categories.Clear();
            if (categoryTask.Result is { IsSuccess: true, Data: not null })
            {
                foreach (var item in categoryTask.Result.Data)
                    Categories.Add(item);
            }

            RawMaterials.Clear();
            if (rawMaterialTask.Result is { IsSuccess: true, Data: not null })
            {
                foreach (var item in rawMaterialTask.Result.Data)
                    RawMaterials.Add(item);
            }

            Products.Clear();
            if (productTask.Result is { IsSuccess: true, Data: not null })
            {
                foreach (var item in productTask.Result.Data)
                    Products.Add(item);
            }

            StaffOptions.Clear();
            if (staffTask.Result is { IsSuccess: true, Data: not null })
            {
                foreach (var item in staffTask.Result.Data)
                    StaffOptions.Add(item);
            }

            FilterRawMaterials();
        }
        catch (Exception ex)
        {
            ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    /// <summary>
    /// A null category shows every material. The selection is captured before the list is cleared
    /// so it can be restored afterward.
    /// </summary>
    private void FilterRawMaterials()
    {
        var categoryId = SelectedCategory?.Id;
        var selectedId = SelectedRawMaterial?.Id;

        FilteredRawMaterials.Clear();
        foreach (var item in RawMaterials.Where(x => categoryId is null || x.CategoryId == categoryId))
            FilteredRawMaterials.Add(item);

        // Keeps the current selection present in the list so the bound ComboBox does not drop it;
        // it is appended at the end rather than in its source position.
        if (selectedId is > 0 && FilteredRawMaterials.All(x => x.Id != selectedId))
        {
            var selectedMaterial = RawMaterials.FirstOrDefault(x => x.Id == selectedId);
            if (selectedMaterial is not null)
            {
                FilteredRawMaterials.Add(selectedMaterial);
            }
        }
    }

    /// <summary>
    /// Runs fire-and-forget from the raw-material change handler. An unsuccessful result leaves the
    /// previous balance in place and sets no message.
    /// </summary>
    private async Task LoadCurrentStockAsync(int rawMaterialId)
    {
        // No material selected means no stock is available, so any positive issued quantity will
        // warn.
        if (rawMaterialId <= 0)
        {
            _currentStockBalance = 0;
            RemainingQuantity = 0;
            RaiseQuantityStateChanged();
            return;
        }

        try
        {
            var result = await _apiService.GetRawMaterialIssueCurrentStock(rawMaterialId);
            if (result is { IsSuccess: true })
            {
                var stockBalance = result.Data;
                if (IsEditMode && rawMaterialId == _originalRawMaterialId)
                {
                    // Add back the quantity of the record being edited so it is not counted against the available stock.
                    stockBalance += _originalIssuedQuantity;
                }

                _currentStockBalance = stockBalance;
                // Example: balance 20 with 30 issued in the record being edited gives 50
                // available; entering 35 leaves 15 remaining.
                RemainingQuantity = Math.Max(0, stockBalance - Issue.IssuedQuantity);
                RaiseQuantityStateChanged();
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "ကျန်ရှိ ပမာဏ ဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
    }

    /// <summary>
    /// Also runs from `OnRemainingQuantityChanged`; that second call computes the same remaining
    /// value, so the generated setter does not raise again and the calls stop there.
    /// </summary>
    public void RaiseQuantityStateChanged()
    {
        // Clamped at zero, so issuing 60 against 50 shows 0 remaining while `HasStockWarning`
        // reports the excess.
        RemainingQuantity = Math.Max(0, _currentStockBalance - Issue.IssuedQuantity);
        OnPropertyChanged(nameof(HasStockWarning));
        OnPropertyChanged(nameof(StockWarning));
        SaveCommand.NotifyCanExecuteChanged();
    }

    private static decimal ParseQuantity(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return 0;

        // Commas are stripped and the invariant culture is used, so "1,250.5" becomes 1250.5; text
        // that does not parse becomes 0 and is not reported as an error.
        return decimal.TryParse(value.Replace(",", string.Empty).Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var parsed)
            ? parsed
            : 0;
    }

    private static string FormatQuantity(decimal value)
    {
        // Zero is shown as an empty box. The pattern drops trailing zeros, so 12.50 shows as
        // "12.5".
        return value == 0 ? string.Empty : value.ToString("0.############################", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Save is enabled only while nothing is in progress and the stock warning is off; the other
    /// field checks run in `ValidateForm` when the command executes.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanSave))]
    private async Task SaveAsync()
    {
        if (!ValidateForm())
            return;

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            // The category is copied here because no handler writes the selected category into
            // `Issue`.
            Issue.RawMaterialCategoryId = SelectedCategory?.Id;

            var result = IsEditMode
                ? await _apiService.RawMaterialIssueUpdate(Issue)
                : await _apiService.RawMaterialIssueCreate(Issue);

            if (result is { IsSuccess: true })
            {
                // Asks any listening list to reload before the dialog is closed as successful.
                WeakReferenceMessenger.Default.Send(new RefreshRawMaterialIssuesMessage());
                CloseAction?.Invoke(true);
            }
            else
            {
                ErrorMessage = result?.Message ?? "ကုန်ကြမ်း ထုတ်ယူမှု သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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

    private bool CanSave()
    {
        return !IsSaving && !HasStockWarning;
    }

    /// <summary>
    /// Checks run in a fixed order and stop at the first failure, so only one message shows at a
    /// time. Product and issued-by staff are optional.
    /// </summary>
    private bool ValidateForm()
    {
        ErrorMessage = string.Empty;

        if (SelectedCategory is null)
        {
            ErrorMessage = "ကုန်ကြမ်းအမျိုးအစား ရွေးချယ်ရန် လိုအပ်ပါသည်။";
            return false;
        }

        if (SelectedRawMaterial is null)
        {
            ErrorMessage = "ကုန်ကြမ်း ရွေးချယ်ရန် လိုအပ်ပါသည်။";
            return false;
        }

        if (Issue.IssueDate == default)
        {
            ErrorMessage = "ထုတ်ယူသည့်ရက် ထည့်သွင်းရန် လိုအပ်ပါသည်။";
            return false;
        }

        if (Issue.IssuedQuantity <= 0)
        {
            ErrorMessage = "ထုတ်ယူသည့် ပမာဏ ထည့်သွင်းရန် လိုအပ်ပါသည်။";
            return false;
        }

        if (HasStockWarning)
        {
            ErrorMessage = StockWarning;
            return false;
        }

        if (SelectedRequestedBy is null)
        {
            ErrorMessage = "တောင်းခံသူ ရွေးချယ်ရန် လိုအပ်ပါသည်။";
            return false;
        }

        return true;
    }

    [RelayCommand]
    private async Task DeleteAsync()
    {
        // A create-mode model has no ID, so delete is refused before the confirmation prompt.
        if (Issue.Id <= 0)
        {
            ErrorMessage = "ဖျက်သိမ်းရန် ကုန်ကြမ်း ထုတ်ယူမှု ID ရှာမတွေ့ပါ။";
            return;
        }

        var confirm = await _dialogService.ConfirmDeleteAsync("ကုန်ကြမ်း ထုတ်ယူမှု");
        if (!confirm)
            return;

        // Setting `IsSaving` also disables Save through `CanSave` while the delete is running.
        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            var result = await _apiService.RawMaterialIssueDelete(Issue.Id);
            if (result is { IsSuccess: true })
            {
                WeakReferenceMessenger.Default.Send(new RefreshRawMaterialIssuesMessage());
                CloseAction?.Invoke(true);
            }
            else
            {
                ErrorMessage = result?.Message ?? "ကုန်ကြမ်း ထုတ်ယူမှု ဖျက်သိမ်းခြင်း မအောင်မြင်ပါ။";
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
    private void Cancel()
    {
        CloseAction?.Invoke(false);
    }

    /// <summary>
    /// The list is refiltered first, so a material that does not belong to the new category is
    /// still kept until it is cleared below.
    /// </summary>
    partial void OnSelectedCategoryChanged(CategoryResponseModel? value)
    {
        FilterRawMaterials();

        // Outside edit loading, a material from another category is cleared; clearing the category
        // (null) clears any selected material.
        if (!_isLoadingEditRecord && SelectedRawMaterial?.CategoryId != value?.Id)
            SelectedRawMaterial = null;
    }

    partial void OnSelectedRawMaterialChanged(RawMaterialResponseModel? value)
    {
        // A cleared selection writes 0, which the stock load treats as no material.
        Issue.RawMaterialId = value?.Id ?? 0;
        RawMaterialCode = value?.RmCode ?? string.Empty;
        RawMaterialUnit = value?.UnitName ?? string.Empty;

        // Picking a material selects its category; that triggers the category handler, which keeps
        // the material because the categories now match.
        if (!_isLoadingEditRecord && value?.CategoryId is { } categoryId)
            SelectedCategory = Categories.FirstOrDefault(x => x.Id == categoryId);

        // Not awaited, so stock errors are shown through `ErrorMessage` and never reach the
        // setter.
        _ = LoadCurrentStockAsync(value?.Id ?? 0);
        SaveCommand.NotifyCanExecuteChanged();
    }

    partial void OnSelectedProductChanged(ProductLookupResponseModel? value)
    {
        Issue.ProductId = value?.Id;
    }

    partial void OnSelectedRequestedByChanged(StaffLookupResponseModel? value)
    {
        Issue.RequestedByStaffId = value?.Id ?? 0;
        SaveCommand.NotifyCanExecuteChanged();
    }

    partial void OnSelectedIssuedByChanged(StaffLookupResponseModel? value)
    {
        Issue.IssuedByStaffId = value?.Id;
    }

    /// <summary>
    /// Keeps the warning and the Save state current whenever the remaining value changes.
    /// </summary>
    partial void OnRemainingQuantityChanged(decimal value)
    {
        RaiseQuantityStateChanged();
    }

    partial void OnIsEditModeChanged(bool value)
    {
        OnPropertyChanged(nameof(DialogTitle));
        OnPropertyChanged(nameof(SubmitButtonText));
    }
}
