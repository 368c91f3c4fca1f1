/*
 * Drives the raw-material purchase form in both create and edit modes. A caller constructs it,
 * calls InitializeForCreateAsync or InitializeForEditAsync, and sets CloseAction. Both
 * initializers fill the shared lookup collections through LoadDropdownsAsync before any saved id
 * is matched to a selection. Each item row receives the shared Categories and RawMaterials
 * collections and reports Subtotal changes back, so GrandTotal is re-announced. The create, update
 * and delete commands follow one pattern: validate or confirm, toggle IsSaving, call the API, then
 * on success broadcast a refresh message and close, otherwise put the server or exception message
 * in ErrorMessage.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP.Features.MasterSetupFeatures.SupplierFeatures;
using Domain.Features.InventoryFeatures.RmPurchaseFeatures;
using Domain.Features.MasterSetupFeatures.CategoryFeatures;
using Domain.Features.MasterSetupFeatures.ExchangeRateFeatures;
using Domain.Features.MasterSetupFeatures.RawMaterialFeatures;
using Domain.Features.MasterSetupFeatures.SupplierFeatures;
using Domain.Features.StaffPayrollFeatures.StaffFeatures;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;
using Shared.Enums;

namespace SmartLedgerAPP.Features.InventoryFeatures.RmPurchaseFeatures
{
    public partial class RmPurchaseFormViewModel : ViewModelBase
    {
        /// <summary>
        /// Resolved once in the constructor and shared by every load and command below.
        /// </summary>
        private readonly ApiService _apiService;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Fixed choices; the defaults of SelectedCurrency ("MMK") and Status ("ORDERED") are
        /// entries of these lists.
        /// </summary>
        public ObservableCollection<string> Currencies { get; } = new(new[] { "MMK", "USD" });
        public ObservableCollection<string> StatusOptions { get; } = new(new[] { "ORDERED", "RECEIVED", "CANCELLED" });
        public ObservableCollection<SupplierResponseModel> Suppliers { get; } = new();
        public ObservableCollection<StaffLookupResponseModel> StaffOptions { get; } = new();
        public ObservableCollection<CategoryResponseModel> Categories { get; } = new();
        public ObservableCollection<RawMaterialResponseModel> RawMaterials { get; } = new();
        public ObservableCollection<ExchangeRateResponseModel> ExchangeRates { get; } = new();
        /// <summary>
        /// Holds the editable purchase lines; GrandTotal sums their Subtotal values.
        /// </summary>
        public ObservableCollection<RmPurchaseItemRowViewModel> Items { get; } = new();

        [ObservableProperty]
        private int _id;

        [ObservableProperty]
        private string _purchaseNo;

        [ObservableProperty]
        private SupplierResponseModel? _selectedSupplier;

        /// <summary>
        /// Starts at today; ValidateForm also falls back to today if the value is cleared to null.
        /// </summary>
        [ObservableProperty]
        private DateTime? _purchaseDate = DateTime.Today;

        [ObservableProperty]
        private StaffLookupResponseModel? _selectedRequestedBy;

        [ObservableProperty]
        private string? _requestingDepartment;

        [ObservableProperty]
        private string? _reason;

        [ObservableProperty]
        private string _selectedCurrency = "MMK";

        [ObservableProperty]
        private ExchangeRateResponseModel? _selectedExchangeRate;

        [ObservableProperty]
        private string _status = "ORDERED";

        [ObservableProperty]
        private string? _remark;

        [ObservableProperty]
        private string _errorMessage = string.Empty;

        [ObservableProperty]
        private bool _isSaving;

        [ObservableProperty]
        private bool _isEditMode;

        [ObservableProperty]
        private bool _hasReceipts;

        /// <summary>
        /// Set by whoever shows the form; invoked after a successful save or delete and on Cancel,
        /// and skipped when left null.
        /// </summary>
        public Action? CloseAction { get; set; }

        public RmPurchaseFormViewModel()
        {
            // GetRequiredService throws if the type is not registered in the app's container, so
            // construction fails rather than leaving a null service.
            _apiService = App.Current.Services.GetRequiredService<ApiService>();
            _dialogService = App.Current.Services.GetRequiredService<IDialogService>();
        }

        /// <summary>
        /// Loads the lookups first so the new empty row can bind to filled Categories and
        /// RawMaterials lists.
        /// </summary>
        public async Task InitializeForCreateAsync()
        {
            await LoadDropdownsAsync();
            Items.Add(CreateRow());
        }

        /// <summary>
        /// Edit mode: load data
        ///
        /// This part is loads dropdowns and populates the form with existing purchase data and its items, handling the relationship between items and their categories for dropdowns.
        /// </summary>
        public async Task InitializeForEditAsync(int rmPurchaseId)
        {
            // Set before the load, so the form stays in edit mode even when the purchase cannot be
            // fetched.
            IsEditMode = true;

            try
            {
                var response = await _apiService.GetRmPurchaseById(rmPurchaseId);

                if (response == null || !response.IsSuccess || response.Data == null)
                {
                    // On a failed fetch the dropdowns are still filled, without a supplier id to
                    // include, so the form is usable while ErrorMessage explains the failure.
                    await LoadDropdownsAsync();
                    ErrorMessage = response?.Message ?? "အချက်အလက်များ ရှာမတွေ့ပါ။";
                    return;
                }

                var data = response.Data;

                // Passes the purchase's supplier id alongside ActiveOnly so the server can return
                // that supplier; the lookups must finish before the selections below, which are
                // found by id in these collections.
                await LoadDropdownsAsync(data.SupplierId);

                // =========================
                // Header
                // =========================
                Id = data.Id;
                PurchaseNo = data.PurchaseNo;
                HasReceipts = data.HasReceipts;

                // Any id not present in the loaded list leaves the selection null rather than
                // failing.
                SelectedSupplier = Suppliers.FirstOrDefault(x => x.Id == data.SupplierId);

                // The stored value is a DateOnly; it becomes a DateTime at midnight because
                // PurchaseDate is DateTime?.
                PurchaseDate = data.PurchaseDate.ToDateTime(TimeOnly.MinValue);

                SelectedRequestedBy = StaffOptions.FirstOrDefault(x => x.Id == data.RequestedBy);

                RequestingDepartment = data.RequestingDepartment;
                Reason = data.Reason;

                SelectedCurrency = data.PaymentCurrency;

                // A purchase saved in MMK has no exchange rate id, so the selection is cleared
                // explicitly.
                SelectedExchangeRate = data.ExchangeRateId != null
                    ? ExchangeRates.FirstOrDefault(x => x.Id == data.ExchangeRateId.Value)
                    : null;

                Status = data.Status;
                Remark = data.Remark;

                // =========================
                // Items
                // =========================
                Items.Clear();

                // Exactly one row is built; when the purchase has items, its values come from the
                // first item.
                var row = CreateRow();

                var firstItem = data.Items.FirstOrDefault();

                if (firstItem != null)
                {
                    // Load item's id and raw material
                    row.Id = firstItem.Id;

                    var loadedRawMaterial = RawMaterials
                        .FirstOrDefault(x => x.Id == firstItem.RawMaterialId);

                    // The category is found through the matched raw material's CategoryId. If no
                    // raw material matched, the comparison against null is false for every
                    // category, so the category stays null too.
                    row.SelectedCategory = Categories.FirstOrDefault(x =>
                        x.Id == loadedRawMaterial?.CategoryId);

                    // Load raw materials (filtered by category)
                    row.SelectedRawMaterial = loadedRawMaterial;

                    // Load numeric fields
                    row.RequestedQty = firstItem.RequestedQty;
                    row.OrderedQty = firstItem.OrderedQty;
                    row.UnitPrice = firstItem.UnitPrice;
                    row.Discount = firstItem.Discount;
                    row.DepositPaid = firstItem.DepositPaid;

                    // Load date
                    row.ExpectedArrivalDate =
                        firstItem.ExpectedArrivalDate?.ToDateTime(TimeOnly.MinValue);

                    // Load remark
                    row.Remark = firstItem.Remark;
                }

                Items.Add(row);

                // Clearing and adding rows does not notify GrandTotal, a computed property, so the
                // change is raised by hand once the row holds its loaded values.
                RaiseGrandTotalChanged();
            }
            catch (Exception ex)
            {
                // Any exception from the fetch or the assignments ends here; the form keeps
                // whatever was set before the failure.
                ErrorMessage = $"ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: {ex.Message}";
            }
        }

        /// <summary>
        /// Runs all five lookup requests concurrently and refills the collections only after all of
        /// them complete.
        /// </summary>
        private async Task LoadDropdownsAsync(int? includeSupplierId = null)
        {
            try
            {
                var supplierTask = _apiService.SupplierList(new SupplierGetAllRequestModel
                {
                    ActiveOnly = true,
                    IncludeSupplierId = includeSupplierId
                });

                var staffTask = _apiService.GetStaffLookup();
                var categoryTask = _apiService.GetCategoryDropdownByType(EnumCategoryType.RAW.ToString());
                var rawMaterialTask = _apiService.RawMaterialList();
                var exchangeRateTask = _apiService.ExchangeRateList();

                // If any request throws, WhenAll rethrows and the catch runs before any Clear
                // call, so the lists keep their previous contents.
                await Task.WhenAll(
                    supplierTask,
                    staffTask,
                    categoryTask,
                    rawMaterialTask,
                    exchangeRateTask
                );

                // Each list is cleared even when its own response failed, leaving it empty rather
                // than stale; the other four lists are unaffected.
                Suppliers.Clear();
                if (supplierTask.Result?.IsSuccess == true && supplierTask.Result.Data != null)
                {
                    foreach (var item in supplierTask.Result.Data)
                    {
                        Suppliers.Add(item);
                    }
                }

                StaffOptions.Clear();
                if (staffTask.Result?.IsSuccess == true && staffTask.Result.Data != null)
                {
                    foreach (var item in staffTask.Result.Data)
                    {
                        StaffOptions.Add(item);
                    }
                }

                Categories.Clear();
                if (categoryTask.Result?.IsSuccess == true && categoryTask.Result.Data != null)
                {
                    foreach (var item in categoryTask.Result.Data)
                    {
                        Categories.Add(item);
                    }
                }

                RawMaterials.Clear();
                if (rawMaterialTask.Result?.IsSuccess == true && rawMaterialTask.Result.Data != null)
                {
                    foreach (var item in rawMaterialTask.Result.Data)
                    {
                        RawMaterials.Add(item);
                    }
                }

                ExchangeRates.Clear();
                if (exchangeRateTask.Result?.IsSuccess == true && exchangeRateTask.Result.Data != null)
                {
                    foreach (var item in exchangeRateTask.Result.Data)
                    {
                        ExchangeRates.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = $"ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: {ex.Message}";
            }
        }

        private RmPurchaseItemRowViewModel CreateRow()
        {
            // The row gets the same collection instances, not copies, so a later refill of the
            // lookups shows up in every row.
            var row = new RmPurchaseItemRowViewModel(Categories, RawMaterials);
            // Only Subtotal changes re-announce GrandTotal; edits to other row fields do not. For
            // rows with subtotals of 100 and 250, GrandTotal reads 350.
            row.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(RmPurchaseItemRowViewModel.Subtotal))
                {
                    RaiseGrandTotalChanged();
                }
            };
            return row;
        }

        /// <summary>
        /// Any value other than exactly "MMK" counts as foreign, including "USD".
        /// </summary>
        public bool IsForeignCurrency => SelectedCurrency != "MMK";

        /// <summary>
        /// Generated hook that runs after SelectedCurrency changes. It notifies the dependent
        /// IsForeignCurrency and drops the exchange rate when switching back to MMK.
        /// </summary>
        partial void OnSelectedCurrencyChanged(string value)
        {
            OnPropertyChanged(nameof(IsForeignCurrency));
            if (value == "MMK")
            {
                SelectedExchangeRate = null;
            }
        }

        public decimal GrandTotal => Items.Sum(x => x.Subtotal);

        private void RaiseGrandTotalChanged()
        {
            OnPropertyChanged(nameof(GrandTotal));
        }

        [RelayCommand]
        private async Task AddNewSupplierAsync()
        {
            // The supplier dialog is modal only on the classic desktop lifetime; on any other
            // lifetime it is never shown, but the list below is still reloaded.
            var view = new SupplierCreateView();
            var vm = new SupplierFormViewModel();

            view.DataContext = vm;

            if (App.Current?.ApplicationLifetime is Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime desktop)
            {
                await view.ShowDialog(desktop.MainWindow!);
            }

            // The ids are captured before the reload so that a supplier created in the dialog can
            // be recognised as new afterwards.
            var previousIds = Suppliers
                .Select(x => x.Id)
                .ToHashSet();

            var result = await _apiService.SupplierList(new SupplierGetAllRequestModel
            {
                ActiveOnly = true
            });

            if (result?.IsSuccess == true && result.Data != null)
            {
                Suppliers.Clear();
                foreach (var item in result.Data)
                {
                    Suppliers.Add(item);
                }

                // The new supplier is the highest id not seen before. With previous ids {1, 2, 3}
                // and a reload of {1, 2, 3, 7}, supplier 7 becomes the selection; when nothing is
                // new, the current selection is kept.
                var newSupplier = result.Data
                    .Where(x => !previousIds.Contains(x.Id))
                    .OrderByDescending(x => x.Id)
                    .FirstOrDefault();

                if (newSupplier != null)
                {
                    SelectedSupplier = newSupplier;
                }
            }
        }

        [RelayCommand]
        private async Task CreateAsync()
        {
            // ValidateForm sets ErrorMessage itself, so a failed check just returns without
            // calling the API.
            if (!ValidateForm(out var request))
                return;

            IsSaving = true;
            ErrorMessage = string.Empty;

            try
            {
                var response = await _apiService.RmPurchaseCreate(request!);

                if (response != null && response.IsSuccess)
                {
                    // The message tells any registered list view to reload; it is sent before the
                    // form closes.
                    WeakReferenceMessenger.Default.Send(new RefreshRmPurchasesMessage());
                    CloseAction?.Invoke();
                }
                else
                {
                    ErrorMessage = response?.Message ?? "အဝယ်စာရင်း သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
        private async Task UpdateAsync()
        {
            if (!ValidateForm(out var request))
                return;

            // ValidateForm never sets the purchase id, so update stamps it here after a successful
            // validation.
            request!.Id = Id;
            IsSaving = true;
            ErrorMessage = string.Empty;

            try
            {
                var response = await _apiService.RmPurchaseUpdate(request);

                if (response != null && response.IsSuccess)
                {
                    WeakReferenceMessenger.Default.Send(new RefreshRmPurchasesMessage());
                    CloseAction?.Invoke();
                }
                else
                {
                    ErrorMessage = response?.Message ?? "အဝယ်စာရင်း ပြင်ဆင်မှု သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
        private async Task DeleteAsync()
        {
            // A form in create mode keeps the default Id of 0, so there is nothing to delete.
            if (Id <= 0)
            {
                ErrorMessage = "ဖျက်သိမ်းရန် အဝယ်စာရင်း ID ရှာမတွေ့ပါ။";
                return;
            }

            // Declining the confirmation leaves the form unchanged, with no saving state or
            // message.
            var confirmed = await _dialogService.ConfirmDeleteAsync("အဝယ်စာရင်း");
            if (!confirmed)
                return;

            IsSaving = true;
            ErrorMessage = string.Empty;

            try
            {
                var response = await _apiService.RmPurchaseDelete(Id);

                if (response != null && response.IsSuccess)
                {
                    WeakReferenceMessenger.Default.Send(new RefreshRmPurchasesMessage());
                    CloseAction?.Invoke();
                }
                else
                {
                    ErrorMessage = response?.Message ?? "အဝယ်စာရင်း ဖျက်သိမ်းခြင်း မအောင်မြင်ပါ။";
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
        private void Cancel()
        {
            CloseAction?.Invoke();
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which sets ErrorMessage and returns
        /// false with request left null.
        /// </summary>
        private bool ValidateForm(out RmPurchaseRequestModel? request)
        {
            request = null;
            ErrorMessage = string.Empty;

            if (SelectedSupplier == null)
            {
                ErrorMessage = "ပေးသွင်းသူ ရွေးချယ်ရန် လိုအပ်ပါသည်။";
                return false;
            }

            if (SelectedRequestedBy == null)
            {
                ErrorMessage = "တောင်းခံသူ ရွေးချယ်ရန် လိုအပ်ပါသည်။";
                return false;
            }

            if (Items.Count == 0)
            {
                ErrorMessage = "အနည်းဆုံး ကုန်ကြမ်းတစ်မျိုး ထည့်သွင်းရန် လိုအပ်ပါသည်။";
                return false;
            }

            // Category, raw material and a positive ordered quantity are required on every row; a
            // null OrderedQty fails the same check as a zero.
            foreach (var item in Items)
            {
                if (item.SelectedCategory == null)
                {
                    ErrorMessage = "ကုန်ကြမ်း အမျိုးအစား ရွေးချယ်ရန် လိုအပ်ပါသည်။";
                    return false;
                }

                if (item.SelectedRawMaterial == null)
                {
                    ErrorMessage = "ကုန်ကြမ်းအမည် ရွေးချယ်ရန် လိုအပ်ပါသည်။";
                    return false;
                }

                if (item.OrderedQty is null or <= 0)
                {
                    ErrorMessage = "မှာယူသည့် ပမာဏ သည် ၀ ထက် ကြီးရပါမည်။";
                    return false;
                }
            }

            // It is safe to dereference SelectedRawMaterial here because the loop above rejected
            // any row where it was null. Two rows with the same raw material form one group of
            // count 2, which blocks the save.
            var duplicateRawMaterial = Items
                .GroupBy(x => x.SelectedRawMaterial.Id)
                .Any(g => g.Count() > 1);

            if (duplicateRawMaterial)
            {
                ErrorMessage = "ကုန်ကြမ်းတစ်မျိုးချင်းစီကို တစ်ကြိမ်သာ ထည့်သွင်းနိုင်ပါသည်။";
                return false;
            }

            // Null optional numbers become 0, and the exchange rate id is sent only for non-MMK
            // currencies. RequestedQty falls back to OrderedQty when it is null or not positive:
            // requested null with ordered 5 sends 5, while requested 3 with ordered 5 sends 3.
            request = new RmPurchaseRequestModel
            {
                SupplierId = SelectedSupplier.Id,
                PurchaseDate = DateOnly.FromDateTime(PurchaseDate ?? DateTime.Today),
                RequestedBy = SelectedRequestedBy.Id,
                RequestingDepartment = RequestingDepartment,
                Reason = Reason,
                PaymentCurrency = SelectedCurrency,
                ExchangeRateId = SelectedCurrency == "MMK" ? null : SelectedExchangeRate?.Id,
                Status = Status,
                Remark = Remark,
                Items = Items.Select(row => new RmPurchaseItemRequestModel
                {
                    Id = row.Id,
                    RawMaterialId = row.SelectedRawMaterial!.Id,
                    RequestedQty = (row.RequestedQty > 0 ? row.RequestedQty : row.OrderedQty) ?? 0m,
                    OrderedQty = row.OrderedQty ?? 0m,
                    UnitPrice = row.UnitPrice ?? 0m,
                    Discount = row.Discount ?? 0m,
                    DepositPaid = row.DepositPaid ?? 0m,
                    ExpectedArrivalDate = row.ExpectedArrivalDate != null
                        ? DateOnly.FromDateTime(row.ExpectedArrivalDate.Value)
                        : null,
                    Remark = row.Remark
                }).ToList()
            };

            return true;
        }
    }
}
