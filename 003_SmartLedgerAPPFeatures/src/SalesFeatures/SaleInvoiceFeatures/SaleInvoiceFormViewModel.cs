/*
 * Backs a form for creating, editing and deleting one sale invoice through ApiService.
 * InitializeForCreateAsync or InitializeForEditAsync fills the village, agent and product lists;
 * the edit path then loads the saved invoice and matches its ids against those lists. The Create,
 * Update and Delete commands pass through ValidateForm or an id check, then call the API. On
 * success they broadcast RefreshSaleInvoicesMessage and invoke CloseAction; on failure they put
 * the server message or a fixed text into ErrorMessage. IsSaving is true while a call is in
 * flight.
 */
using Admin.App.Apis;
using Domain.Features.MasterSetupFeatures.AgentSetupFeatures;
using Domain.Features.MasterSetupFeatures.PurifiedWaterProductFeatures;
using Domain.Features.MasterSetupFeatures.TownshipListFeatures;
using Domain.Features.SalesFeatures.SaleInvoiceFeatures;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Services;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.SalesFeatures.SaleInvoiceFeatures
{
    public partial class SaleInvoiceFormViewModel : ViewModels.ViewModelBase
    {
        private readonly ApiService _apiService;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Zero until an invoice is loaded for edit; DeleteAsync refuses to run on zero or below,
        /// and UpdateAsync copies this value into the request.
        /// </summary>
        [ObservableProperty] private int _id;
        [ObservableProperty] private string _invoiceNo;
        [ObservableProperty] private DateTime? _invoiceDate = DateTime.Today;
        /// <summary>
        /// Changing the village also raises a change for DisplayTownshipName, so a bound label
        /// follows the selection.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(DisplayTownshipName))]
        private TownshipListResponseModel _selectedVillage;
        [ObservableProperty] private AgentSetupResponseModel _selectedAgent;
        [ObservableProperty] private ProductLookupResponseModel _selectedProduct;
        /// <summary>
        /// Qty feeds both Amount and QtyText, so changes to it notify both.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Amount))]
        [NotifyPropertyChangedFor(nameof(QtyText))]
        private decimal? _qty;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Amount))]
        private decimal? _unitPrice;
        [ObservableProperty] private decimal? _deposit;
        [ObservableProperty] private string _paymentMethod;
        /// <summary>
        /// Starts as "Unpaid", which matches an entry in PaymentStatuses, so a new form shows a
        /// chosen status.
        /// </summary>
        [ObservableProperty] private string _paymentStatus = "Unpaid";
        [ObservableProperty] private string _remark;
        [ObservableProperty] private bool _isSaving;
        [ObservableProperty] private bool _isEditMode;
        [ObservableProperty] private string _errorMessage = string.Empty;

        /// <summary>
        /// Invoked after any successful save or delete and by Cancel; if it is left null, those
        /// paths finish without closing anything.
        /// </summary>
        public Action CloseAction { get; set; }
        /// <summary>
        /// Evaluated on every read, so the date limit follows the current day.
        /// </summary>
        public DateTime MaxInvoiceDate => DateTime.Today;
        public string DisplayTownshipName => SelectedVillage?.TownshipName;

        /// <summary>
        /// Missing values count as zero: Qty 3 and UnitPrice 1500 give 4500, and Qty 3 with no
        /// price gives 0.
        /// </summary>
        public decimal Amount => (Qty ?? 0m) * (UnitPrice ?? 0m);

        public ObservableCollection<string> PaymentMethods { get; } =
            new ObservableCollection<string> { "Cash", "KPay", "Wave", "Bank Transfer" };

        public ObservableCollection<string> PaymentStatuses { get; } =
            new ObservableCollection<string> { "Unpaid", "Paid" };

        public ObservableCollection<TownshipListResponseModel> Villages { get; } =
            new ObservableCollection<TownshipListResponseModel>();

        public ObservableCollection<AgentSetupResponseModel> Agents { get; } =
            new ObservableCollection<AgentSetupResponseModel>();

        public ObservableCollection<ProductLookupResponseModel> Products { get; } =
            new ObservableCollection<ProductLookupResponseModel>();

        public SaleInvoiceFormViewModel()
        {
            // Services come from the application container; GetRequiredService throws if either
            // one is not registered.
            _apiService = App.Current.Services.GetRequiredService<ApiService>();
            _dialogService = App.Current.Services.GetRequiredService<IDialogService>();
        }

        /// <summary>
        /// Text proxy for Qty. The getter shows a zero or null Qty as empty and formats other
        /// values with no decimal places. For example, Qty 12 shows "12".
        /// </summary>
        public string QtyText
        {
            get => Qty.HasValue && Qty.Value != 0 ? Qty.Value.ToString("0", CultureInfo.InvariantCulture) : string.Empty;
            set
            {
                // Blank or whitespace input clears Qty. Input that does not parse, such as "abc",
                // leaves Qty at its previous value rather than resetting it.
                if (string.IsNullOrWhiteSpace(value))
                {
                    Qty = null;
                    return;
                }

                // Parsing uses the invariant culture, matching the getter, so "12" becomes Qty 12
                // regardless of the device locale.
                if (decimal.TryParse(value.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal parsed))
                {
                    Qty = parsed;
                }
            }
        }

        public async Task InitializeForCreateAsync()
        {
            await LoadDropdownsAsync();
        }

        public async Task InitializeForEditAsync(int saleInvoiceId)
        {
            // Edit mode is set before loading, so it is already true while the lists and the
            // invoice are being fetched.
            IsEditMode = true;
            // The lists must be filled before the lookups below; otherwise every FirstOrDefault
            // finds nothing and the selections stay null.
            await LoadDropdownsAsync();

            try
            {
                var result = await _apiService.GetSaleInvoiceById(saleInvoiceId);

                // A null response, a failed response or a missing payload all stop here. The
                // server message is shown when there is one, otherwise a fixed text, and the form
                // fields are left as they were.
                if (result is null || !result.IsSuccess || result.Data is null)
                {
                    ErrorMessage = result?.Message ?? "အချက်အလက်များ ရှာမတွေ့ပါ။";
                    return;
                }

                var data = result.Data;

                Id = data.Id;
                InvoiceNo = data.InvoiceNo;
                // The stored DateOnly becomes midnight of that day, which is what the
                // DateTime-based date field binds to.
                InvoiceDate = data.InvoiceDate.ToDateTime(TimeOnly.MinValue);

                // Selections are matched by Id against the freshly loaded lists. An id that is no
                // longer in a list leaves that selection null, and ValidateForm will then block
                // saving until the user picks again.
                SelectedVillage = Villages.FirstOrDefault(x => x.Id == data.VillageId);
                SelectedAgent = Agents.FirstOrDefault(x => x.Id == data.AgentId);
                SelectedProduct = Products.FirstOrDefault(x => x.Id == data.ProductId);

                Qty = data.Qty;
                UnitPrice = data.UnitPrice;
                PaymentMethod = data.PaymentMethod;
                PaymentStatus = data.PaymentStatus;
                Deposit = data.Deposit;
                Remark = data.Remark;
            }
            catch (Exception ex)
            {
                ErrorMessage = $"ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: {ex.Message}";
            }
        }

        private async Task LoadDropdownsAsync()
        {
            try
            {
                // All three requests start before any is awaited, so they run concurrently.
                var villageTask = _apiService.TownshipListList();
                var agentTask = _apiService.AgentSetupList();
                var productTask = _apiService.GetPurifiedWaterProductLookup();

                // If any request throws, the catch below runs before any Clear. The lists then
                // keep whatever they held before.
                await Task.WhenAll(villageTask, agentTask, productTask);

                // Each list is cleared before refilling, so repeated loads do not duplicate
                // entries. A failed response leaves that list empty without setting ErrorMessage.
                Villages.Clear();
                if (villageTask.Result is var vr && vr != null && vr.IsSuccess && vr.Data != null)
                {
                    foreach (var x in villageTask.Result.Data)
                        Villages.Add(x);
                }

                Agents.Clear();
                if (agentTask.Result is var ar && ar != null && ar.IsSuccess && ar.Data != null)
                {
                    foreach (var x in agentTask.Result.Data)
                        Agents.Add(x);
                }

                Products.Clear();
                if (productTask.Result is var pr && pr != null && pr.IsSuccess && pr.Data != null)
                {
                    foreach (var x in productTask.Result.Data)
                        Products.Add(x);
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = $"ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: {ex.Message}";
            }
        }

        [RelayCommand]
        private async Task CreateAsync()
        {
            // Validation builds the request; when it fails, ErrorMessage already holds the reason
            // and nothing is sent.
            if (!ValidateForm(out var request)) return;

            IsSaving = true;
            ErrorMessage = string.Empty;

            try
            {
                var result = await _apiService.SaleInvoiceCreate(request);

                if (result != null && result.IsSuccess)
                {
                    // Listeners such as an invoice list can reload on this message; it is sent
                    // before the form closes.
                    WeakReferenceMessenger.Default.Send(new RefreshSaleInvoicesMessage());
                    CloseAction?.Invoke();
                    return;
                }

                ErrorMessage = result?.Message ?? "ပြေစာ သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
            }
            catch (Exception ex)
            {
                ErrorMessage = $"လိုင်းချိတ်ဆက်မှု ချို့ယွင်းချက်: {ex.Message}";
            }
            finally
            {
                // Runs on success, failure and exception alike, so IsSaving never stays stuck at
                // true.
                IsSaving = false;
            }
        }

        [RelayCommand]
        private async Task UpdateAsync()
        {
            if (!ValidateForm(out var request)) return;
            // ValidateForm does not set Id, so it is copied here; without it the update would go
            // out with the request's default Id.
            request.Id = Id;

            IsSaving = true;
            ErrorMessage = string.Empty;

            try
            {
                var result = await _apiService.SaleInvoiceUpdate(request);

                if (result != null && result.IsSuccess)
                {
                    WeakReferenceMessenger.Default.Send(new RefreshSaleInvoicesMessage());
                    CloseAction?.Invoke();
                    return;
                }

                ErrorMessage = result?.Message ?? "ပြေစာ ပြင်ဆင်မှု သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
            // Guards against deleting when no invoice was loaded, for example on a create form.
            if (Id <= 0)
            {
                ErrorMessage = "ဖျက်သိမ်းရန် ပြေစာ ID ရှာမတွေ့ပါ။";
                return;
            }

            // The user must confirm first; declining returns before IsSaving changes or any API
            // call is made.
            var confirmed = await _dialogService.ConfirmDeleteAsync("ပြေစာ");
            if (!confirmed) { return; }

            IsSaving = true;
            ErrorMessage = string.Empty;

            try
            {
                var result = await _apiService.SaleInvoiceDelete(Id);

                if (result != null && result.IsSuccess)
                {
                    WeakReferenceMessenger.Default.Send(new RefreshSaleInvoicesMessage());
                    CloseAction?.Invoke();
                    return;
                }

                ErrorMessage = result?.Message ?? "ပြေစာ ဖျက်သိမ်းခြင်း မအောင်မြင်ပါ။";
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
        private void Cancel() => CloseAction?.Invoke();

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: village, agent, product,
        /// quantity, price, deposit, then date. The first failing check sets ErrorMessage and
        /// leaves request null.
        /// </summary>
        private bool ValidateForm(out SaleInvoiceRequestModel request)
        {
            request = null;
            ErrorMessage = string.Empty;

            if (SelectedVillage is null) { ErrorMessage = "ကျေးရွာ ရွေးချယ်ရန် လိုအပ်ပါသည်။"; return false; }
            if (SelectedAgent is null) { ErrorMessage = "ကိုယ်စားလှယ် ရွေးချယ်ရန် လိုအပ်ပါသည်။"; return false; }
            if (SelectedProduct is null) { ErrorMessage = "ထုတ်ကုန် ရွေးချယ်ရန် လိုအပ်ပါသည်။"; return false; }
            if (Qty is null || Qty <= 0) { ErrorMessage = "အရေအတွက် သည် ၀ ထက် ကြီးရပါမည်။"; return false; }
            // A null UnitPrice makes this comparison false, so an empty price passes and is sent
            // as 0.
            if (UnitPrice < 0) { ErrorMessage = "တစ်ယူနစ် ဈေးနှုန်း သည် ၀ ထက် နည်း၍ မရပါ။"; return false; }
            if (Deposit < 0) { ErrorMessage = "စရံ ပမာဏ သည် ၀ ထက် နည်း၍ မရပါ။"; return false; }
            // A null Deposit passes both checks and is sent as 0. With Qty 3 and UnitPrice 1500, a
            // deposit of 5000 fails because Amount is 4500.
            if (Deposit > Amount) { ErrorMessage = "စရံ ပမာဏ သည် ကျသင့်ငွေ ထက် မပိုရပါ။"; return false; }
            // A null date is treated as today, so only a chosen future day is rejected.
            if ((InvoiceDate ?? DateTime.Today).Date > DateTime.Today)
            {
                ErrorMessage = "ရက်စွဲ သည် ယနေ့ (သို့) ယခင်ရက်စွဲ သာ ဖြစ်ရပါမည်။";
                return false;
            }

            // Qty.Value is safe here because the checks above reject a null Qty; the other
            // nullable amounts default to 0, and the payment fields are passed as they are.
            request = new SaleInvoiceRequestModel
            {
                InvoiceDate = DateOnly.FromDateTime(InvoiceDate ?? DateTime.Today),
                VillageId = SelectedVillage.Id,
                AgentId = SelectedAgent.Id,
                ProductId = SelectedProduct.Id,
                Qty = Qty.Value,
                UnitPrice = UnitPrice ?? 0m,
                PaymentMethod = PaymentMethod,
                PaymentStatus = PaymentStatus,
                Deposit = Deposit ?? 0m,
                Remark = Remark
            };

            return true;
        }
    }
}
