/*
 * Backs a dialog that creates, edits or deletes a raw-material adjustment against one purchase
 * receipt. Receipts are loaded once into a master list, and a date-range filter rebuilds the
 * visible collection from it. Quantity inputs feed derived headroom figures and a live warning,
 * which ValidateForm checks again before building the request. InitializeForCreateAsync or
 * InitializeForEditAsync must run first, and the edit path depends on a fixed order of
 * assignments. Save and Delete broadcast a refresh message and report the outcome through
 * CloseAction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.InventoryFeatures.RmAdjustmentFeatures;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;

namespace SmartLedgerAPP.Features.InventoryFeatures.RmAdjustmentFeatures
{
    public partial class RmAdjustmentDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Resolved from the application's service provider in the parameterless constructor, so
        /// the dialog can be created without injected arguments.
        /// </summary>
        private readonly ApiService _apiService;
        private readonly IDialogService _dialogService;

        // Set by VM code while populating edit fields, so the receipt-changed
        // handler does not overwrite the loaded received quantity.
        private bool _isLoadingEditRecord;
        /// <summary>
        /// Becomes true once the exchange quantity has been typed or loaded, and stops
        /// DamagedQtyInput from copying its value into QtyToExchangeInput after that.
        /// </summary>
        private bool _qtyToExchangeEditedByUser;
        /// <summary>
        /// Damaged quantity of the record as loaded for edit. AlreadyAdjustedByOthers subtracts it
        /// so this record's own damage is not counted against its headroom.
        /// </summary>
        private decimal _originalDamagedQty;

        public RmAdjustmentDialogViewModel()
        {
            _apiService = App.Current.Services.GetRequiredService<ApiService>();
            _dialogService = App.Current.Services.GetRequiredService<IDialogService>();
        }

        /// <summary>
        /// Set by the host window. It receives true after a successful save or delete and false on
        /// cancel.
        /// </summary>
        public Action<bool>? CloseAction { get; set; }

        [ObservableProperty]
        private int _id;

        [ObservableProperty]
        private string _adjustmentNo = string.Empty;

        [ObservableProperty]
        private RmPurchaseReceiptLookupResponseModel? _selectedReceipt;

        public ObservableCollection<RmPurchaseReceiptLookupResponseModel> PurchaseReceipts { get; } = new();

        [ObservableProperty]
        private DateTime? _adjustmentDate = DateTime.Today;

        [ObservableProperty]
        private DateTime? _expectedReplacementDate;

        [ObservableProperty]
        private string? _reason;

        [ObservableProperty]
        private string? _remark;

        [ObservableProperty]
        private bool _isSaving;

        [ObservableProperty]
        private string _errorMessage = string.Empty;

        [ObservableProperty]
        private bool _isEditMode;

        [ObservableProperty]
        private string _status = "PENDING";

        [ObservableProperty]
        private decimal _qtyReplaced;

        [ObservableProperty]
        private bool _markAsReturned;

        // ---------- Receipt date-range filter ----------
        private const string RangeLast7Days = "7D";
        /// <summary>
        /// Range keys are only compared against _receiptRange and never leave this class.
        /// RangeCustom means the user typed a date.
        /// </summary>
        private const string RangeLast30Days = "30D";
        private const string RangeLast3Months = "3M";
        private const string RangeAll = "ALL";
        private const string RangeCustom = "CUSTOM";

        /// <summary>
        /// Master copy of every receipt from the lookup call. PurchaseReceipts is always rebuilt
        /// from this list and is never the source.
        /// </summary>
        private readonly List<RmPurchaseReceiptLookupResponseModel> _allReceipts = new();
        /// <summary>
        /// Set while ApplyReceiptRange writes both dates, so the date-changed handlers do not
        /// switch the range to custom halfway through.
        /// </summary>
        private bool _isApplyingReceiptRange;
        /// <summary>
        /// Set while PurchaseReceipts is rebuilt, so a selection change during the rebuild does not
        /// reseed Received Qty.
        /// </summary>
        private bool _isFilteringReceipts;

        /// <summary>
        /// Holds a plain field rather than an observable property, so RaiseReceiptRangeChanged must
        /// be called after each change to refresh the four bound flags.
        /// </summary>
        private string _receiptRange = RangeLast30Days;
        [ObservableProperty]
        private DateTime? _receiptFromDate = DateTime.Today.AddDays(-29);
        [ObservableProperty]
        private DateTime? _receiptToDate = DateTime.Today;

        /// <summary>
        /// Radio-style flags. Only a true assignment acts, so the false write from a deselected
        /// option is ignored.
        /// </summary>
        public bool IsRangeLast7Days
        {
            get => _receiptRange == RangeLast7Days;
            set { if (value) ApplyReceiptRange(RangeLast7Days); }
        }
        public bool IsRangeLast30Days
        {
            get => _receiptRange == RangeLast30Days;
            set { if (value) ApplyReceiptRange(RangeLast30Days); }
        }
        public bool IsRangeLast3Months
        {
            get => _receiptRange == RangeLast3Months;
            set { if (value) ApplyReceiptRange(RangeLast3Months); }
        }
        public bool IsRangeAll
        {
            get => _receiptRange == RangeAll;
            set { if (value) ApplyReceiptRange(RangeAll); }
        }

        /// <summary>
        /// Count of the receipts currently visible, not of the master list. FilterReceipts raises
        /// its change notice.
        /// </summary>
        public string ReceiptCountText => $"{PurchaseReceipts.Count} ခု တွေ့ရှိသည်";

        /// <summary>
        /// Presets are inclusive of today. For example, 7D gives today minus 6 through today, which
        /// is seven calendar days, and ALL clears both bounds so nothing is filtered out.
        /// </summary>
        private void ApplyReceiptRange(string range)
        {
            var today = DateTime.Today;
            _isApplyingReceiptRange = true;
            _receiptRange = range;
            (ReceiptFromDate, ReceiptToDate) = range switch
            {
                RangeLast7Days => (today.AddDays(-6), today),
                RangeLast30Days => (today.AddDays(-29), today),
                RangeLast3Months => (today.AddMonths(-3), today),
                _ => ((DateTime?)null, (DateTime?)null)
            };
            // The flag is reset before the flags are refreshed and the list is filtered, so later
            // manual edits of a date are again treated as a custom range.
            _isApplyingReceiptRange = false;
            RaiseReceiptRangeChanged();
            FilterReceipts();
        }

        partial void OnReceiptFromDateChanged(DateTime? value)
        {
            OnReceiptDateEdited();
        }

        partial void OnReceiptToDateChanged(DateTime? value)
        {
            OnReceiptDateEdited();
        }

        /// <summary>
        /// Any user edit of either date turns the preset into a custom range and filters at once. A
        /// null date leaves that side unbounded.
        /// </summary>
        private void OnReceiptDateEdited()
        {
            if (_isApplyingReceiptRange)
            {
                return;
            }

            _receiptRange = RangeCustom;
            RaiseReceiptRangeChanged();
            FilterReceipts();
        }

        private void RaiseReceiptRangeChanged()
        {
            OnPropertyChanged(nameof(IsRangeLast7Days));
            OnPropertyChanged(nameof(IsRangeLast30Days));
            OnPropertyChanged(nameof(IsRangeLast3Months));
            OnPropertyChanged(nameof(IsRangeAll));
        }

        /// <summary>
        /// Compares dates only, so the time part of the chosen DateTime has no effect. A receipt on
        /// the To date is included.
        /// </summary>
        private void FilterReceipts()
        {
            var previouslySelected = SelectedReceipt;
            var fromDate = ReceiptFromDate.HasValue ? DateOnly.FromDateTime(ReceiptFromDate.Value) : (DateOnly?)null;
            var toDate = ReceiptToDate.HasValue ? DateOnly.FromDateTime(ReceiptToDate.Value) : (DateOnly?)null;

            _isFilteringReceipts = true;
            try
            {
                PurchaseReceipts.Clear();
                foreach (var receipt in _allReceipts)
                {
                    var inRange = (!fromDate.HasValue || receipt.ReceiptDate >= fromDate.Value)
                                  && (!toDate.HasValue || receipt.ReceiptDate <= toDate.Value);

                    // Always keep the currently selected receipt visible even if it
                    // falls outside the active range, so editing never loses its value.
                    if (!inRange && receipt.Id != previouslySelected?.Id)
                    {
                        continue;
                    }

                    PurchaseReceipts.Add(receipt);
                }

                // If a bound selector nulled SelectedReceipt while the list was cleared, it is
                // reassigned here. This happens while _isFilteringReceipts is still true, so
                // Received Qty is not reseeded.
                if (previouslySelected is not null && !ReferenceEquals(SelectedReceipt, previouslySelected))
                {
                    // Restore the selection if rebuilding the list cleared it.
                    SelectedReceipt = previouslySelected;
                }
            }
            finally
            {
                _isFilteringReceipts = false;
            }

            OnPropertyChanged(nameof(ReceiptCountText));
        }

        public string DialogTitle => IsEditMode ? "ကုန်ကြမ်းညှိနှိုင်းမှု ပြင်ဆင်ခြင်း" : "ကုန်ကြမ်းညှိနှိုင်းမှု အသစ်ထည့်ခြင်း";
        public string SubmitButtonText => IsEditMode ? "ပြင်ဆင်မည်" : "သိမ်းမည်";

        public string StatusDisplay => Status switch
        {
            "RETURNED" => "ပြန်ပေး",
            "COMPLETED" => "ပြီးစီး",
            _ => "စောင့်ဆိုင်း"
        };

        public bool CanMarkAsReturned => IsEditMode && Status == "PENDING";

        /// <summary>
        /// Quantity inputs are written by hand rather than generated, so each setter can raise the
        /// derived properties that depend on it.
        /// </summary>
        private decimal? _receivedQtyInput;
        public decimal? ReceivedQtyInput
        {
            get => _receivedQtyInput;
            set
            {
                if (_receivedQtyInput == value) return;
                _receivedQtyInput = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ActualGoodQty));
                OnPropertyChanged(nameof(HasQuantityWarning));
                OnPropertyChanged(nameof(QuantityWarning));
            }
        }

        private decimal? _damagedQtyInput;
        public decimal? DamagedQtyInput
        {
            get => _damagedQtyInput;
            set
            {
                if (_damagedQtyInput == value) return;
                _damagedQtyInput = value;

                // Auto-fill Qty to Exchange from Damaged when the user hasn't
                // typed their own replacement quantity yet. Guarded so editing
                // an existing record's own (possibly partial) exchange value
                // isn't clobbered, whether by the load step itself or a later
                // unrelated keystroke in the Damaged box.
                if (!_isLoadingEditRecord && !_qtyToExchangeEditedByUser)
                {
                    // Writes the backing field directly instead of calling the setter, because the
                    // setter would mark the exchange quantity as user-edited and stop any further
                    // auto-fill.
                    _qtyToExchangeInput = value;
                    OnPropertyChanged(nameof(QtyToExchangeInput));
                }

                OnPropertyChanged();
                OnPropertyChanged(nameof(ActualGoodQty));
                OnPropertyChanged(nameof(HasQuantityWarning));
                OnPropertyChanged(nameof(QuantityWarning));
            }
        }

        private decimal? _qtyToExchangeInput;
        public decimal? QtyToExchangeInput
        {
            get => _qtyToExchangeInput;
            set
            {
                if (_qtyToExchangeInput == value) return;
                _qtyToExchangeInput = value;
                // Loads from InitializeForEditAsync do not count as user edits. That method sets
                // the flag itself once loading finishes.
                if (!_isLoadingEditRecord) _qtyToExchangeEditedByUser = true;
                OnPropertyChanged();
                OnPropertyChanged(nameof(HasQuantityWarning));
                OnPropertyChanged(nameof(QuantityWarning));
            }
        }

        /// <summary>
        /// A missing input counts as zero. For example, received 100 and damaged 15 give 85, and a
        /// damaged figure above received gives a negative result.
        /// </summary>
        public decimal ActualGoodQty
            => (ReceivedQtyInput ?? 0) - (DamagedQtyInput ?? 0);

        // Sum of damaged qty already recorded against this receipt by OTHER adjustments,
        // so the remaining capacity below excludes whatever this record itself contributes.
        public decimal AlreadyAdjustedByOthers
            => SelectedReceipt is null ? 0 : SelectedReceipt.AlreadyAdjustedQty - (IsEditMode ? _originalDamagedQty : 0);

        // Only already-recorded damage by other adjustments reduces headroom; whatever is
        // being typed right now is excluded so the preview stays stable while the user fills in the form.
        public decimal RemainingAdjustableQty
            => SelectedReceipt is null ? 0 : Math.Max(0, SelectedReceipt.ReceivedQty - AlreadyAdjustedByOthers);

        public bool HasReceiptAdjustmentHint => SelectedReceipt is not null && AlreadyAdjustedByOthers > 0;

        public string ReceiptAdjustmentHint
            => SelectedReceipt is null
                ? string.Empty
                : $"ဤလက်ခံမှုအတွက် ညှိနှိုင်းပြီး - {AlreadyAdjustedByOthers:N0} / {SelectedReceipt.ReceivedQty:N0} (ကျန်ရှိ {RemainingAdjustableQty:N0})";

        /// <summary>
        /// Recomputes QuantityWarning on every read, so it is only as current as the last change
        /// notice raised for it.
        /// </summary>
        public bool HasQuantityWarning => !string.IsNullOrEmpty(QuantityWarning);

        // Live, non-blocking warning shown as the user types; validation on save
        // re-checks the same rules and is what actually gates submission.
        public string QuantityWarning
        {
            // Rules are checked in order and only the first failure is returned. Empty inputs
            // count as zero, so an empty form raises no warning.
            get
            {
                if ((DamagedQtyInput ?? 0) > (ReceivedQtyInput ?? 0))
                    return "အပျက်အစီး ပမာဏ သည် လက်ခံ ရယူသည့် ပမာဏ ထက် မကျော်လွန်ရပါ။";

                if ((QtyToExchangeInput ?? 0) > (DamagedQtyInput ?? 0))
                    return "လဲလှယ်ရန် ပမာဏ သည် အပျက်အစီး ပမာဏ ထက် မကျော်လွန်ရပါ။";

                // Continuing the example, damaged 80 against a remaining 75 triggers this rule
                // even though 80 does not exceed the received quantity.
                if (SelectedReceipt is not null && (DamagedQtyInput ?? 0) > RemainingAdjustableQty)
                    return $"ဤလက်ခံမှုအတွက် အပျက်အစီး ပမာဏ စုစုပေါင်း သည် လက်ခံ ရယူသည့် ပမာဏ ({SelectedReceipt.ReceivedQty:N0}) ထက် မကျော်လွန်ရပါ။ ကျန်ရှိ - {RemainingAdjustableQty:N0}";

                return string.Empty;
            }
        }

        /// <summary>
        /// Shows only the name when the material code is blank, and a dash when no receipt is
        /// selected.
        /// </summary>
        public string SelectedReceiptRawMaterial => SelectedReceipt is null
            ? "-"
            : (string.IsNullOrWhiteSpace(SelectedReceipt.RawMaterialCode)
                ? SelectedReceipt.RawMaterialName
                : SelectedReceipt.RawMaterialCode + " - " + SelectedReceipt.RawMaterialName);
        public string SelectedReceiptUnit => SelectedReceipt?.UnitName ?? "-";

        /// <summary>
        /// Headroom and warnings are refreshed before the early return, so they stay correct while
        /// an edit is loading or the list is being filtered.
        /// </summary>
        partial void OnSelectedReceiptChanged(RmPurchaseReceiptLookupResponseModel? value)
        {
            OnPropertyChanged(nameof(SelectedReceiptRawMaterial));
            OnPropertyChanged(nameof(SelectedReceiptUnit));
            RaiseReceiptHeadroomChanged();

            if (_isLoadingEditRecord || _isFilteringReceipts || value is null)
            {
                // Populating an edit or rebuilding the list must keep the loaded value.
                return;
            }

            // New adjustment only: seed Received Qty with the receipt's full qty as a starting
            // point; Damaged Qty is left to the user, since an adjustment is usually a partial
            // (replacement) count rather than the whole receipt.
            ReceivedQtyInput = value.ReceivedQty;
        }

        private void RaiseReceiptHeadroomChanged()
        {
            OnPropertyChanged(nameof(AlreadyAdjustedByOthers));
            OnPropertyChanged(nameof(RemainingAdjustableQty));
            OnPropertyChanged(nameof(HasReceiptAdjustmentHint));
            OnPropertyChanged(nameof(ReceiptAdjustmentHint));
            OnPropertyChanged(nameof(HasQuantityWarning));
            OnPropertyChanged(nameof(QuantityWarning));
        }

        partial void OnIsEditModeChanged(bool value)
        {
            OnPropertyChanged(nameof(DialogTitle));
            OnPropertyChanged(nameof(SubmitButtonText));
            OnPropertyChanged(nameof(CanMarkAsReturned));
        }

        partial void OnStatusChanged(string value)
        {
            OnPropertyChanged(nameof(StatusDisplay));
            OnPropertyChanged(nameof(CanMarkAsReturned));
        }

        /// <summary>
        /// Create mode keeps Id at zero and the edit flags off, so choosing a receipt seeds
        /// Received Qty.
        /// </summary>
        public async Task InitializeForCreateAsync()
        {
            await LoadDropdownsAsync();
        }

        /// <summary>
        /// Edit mode and the loading flag are set before the lookup call, so the list rebuild and
        /// the later selection do not reseed quantities.
        /// </summary>
        public async Task InitializeForEditAsync(int adjustmentId)
        {
            IsEditMode = true;
            _isLoadingEditRecord = true;
            await LoadDropdownsAsync();

            try
            {
                var res = await _apiService.GetRmAdjustmentById(adjustmentId);
                if (res is null || !res.IsSuccess || res.Data is null)
                {
                    // A null response, a failed response and missing data all end here. The form
                    // is left unpopulated, and the finally block still clears the loading flag.
                    ErrorMessage = res?.Message ?? "အချက်အလက်များ ရှာမတွေ့ပါ။";
                    return;
                }

                var data = res.Data;
                Id = data.Id;
                AdjustmentNo = data.AdjustmentNo;
                AdjustmentDate = data.AdjustmentDate.ToDateTime(TimeOnly.MinValue);
                ExpectedReplacementDate = data.ExpectedReplacementDate?.ToDateTime(TimeOnly.MinValue);

                // Select matching item in the already-loaded collections.
                _originalDamagedQty = data.DamagedQty;
                // If the receipt is not in the lookup, SelectedReceipt stays null and ValidateForm
                // later rejects the save.
                SelectedReceipt = _allReceipts.FirstOrDefault(x => x.Id == data.PurchaseReceiptId);
                // Filters again after selecting, so the record's receipt stays in the list even
                // when its date falls outside the default 30-day range.
                FilterReceipts();

                ReceivedQtyInput = data.ReceivedQty;
                // The loading flag is still set, so this does not overwrite the exchange quantity
                // assigned on the next line.
                DamagedQtyInput = data.DamagedQty;
                QtyToExchangeInput = data.QtyToExchange;
                QtyReplaced = data.QtyReplaced;
                Reason = data.Reason;
                Remark = data.Remark;
                Status = data.Status;
                // Treats the loaded exchange quantity as the user's own, so later edits of Damaged
                // Qty leave it unchanged.
                _qtyToExchangeEditedByUser = true;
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
        /// On an unsuccessful or empty response the master list is left empty with no message.
        /// Either way the visible list is rebuilt with the current range.
        /// </summary>
        private async Task LoadDropdownsAsync()
        {
            try
            {
                var recvRes = await _apiService.GetRmAdjustmentPurchaseReceiptLookup();

                _allReceipts.Clear();
                if (recvRes is not null && recvRes.IsSuccess && recvRes.Data is not null)
                {
                    _allReceipts.AddRange(recvRes.Data);
                }

                FilterReceipts();
            }
            catch (Exception ex)
            {
                ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
            }
        }

        [RelayCommand]
        private async Task SaveAsync()
        {
            // Validation fills ErrorMessage itself on failure. On success it guarantees a non-null
            // request, which is why the request is used with the null-forgiving operator below.
            if (!ValidateForm(out var request)) return;

            // IsSaving stays true through the call and is cleared in the finally block, whether
            // the call succeeds, fails or throws.
            IsSaving = true;
            ErrorMessage = string.Empty;

            try
            {
                Shared.Result<RmAdjustmentResponseModel>? res = IsEditMode
                    ? await _apiService.RmAdjustmentUpdate(request!)
                    : await _apiService.RmAdjustmentCreate(request!);

                if (res is not null && res.IsSuccess)
                {
                    // Lets other views reload their adjustment lists without a direct reference to
                    // this dialog.
                    WeakReferenceMessenger.Default.Send(new RefreshRmAdjustmentsMessage());
                    CloseAction?.Invoke(true);
                }
                else
                {
                    ErrorMessage = res?.Message ?? "ကုန်ကြမ်းညှိနှိုင်းမှု သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
        private async Task DeleteAsync()
        {
            // Create mode leaves Id at zero, so a record that was never loaded cannot be deleted.
            if (Id <= 0)
            {
                ErrorMessage = "ဖျက်သိမ်းရန် ကုန်ကြမ်းညှိနှိုင်းမှု ID ရှာမတွေ့ပါ။";
                return;
            }

            // Nothing is sent when the user declines. IsSaving is set only after confirmation.
            var confirmed = await _dialogService.ConfirmDeleteAsync("ကုန်ကြမ်းညှိနှိုင်းမှု");
            if (!confirmed) return;

            IsSaving = true;
            ErrorMessage = string.Empty;

            try
            {
                var res = await _apiService.RmAdjustmentDelete(Id);
                if (res is not null && res.IsSuccess)
                {
                    WeakReferenceMessenger.Default.Send(new RefreshRmAdjustmentsMessage());
                    CloseAction?.Invoke(true);
                }
                else
                {
                    ErrorMessage = res?.Message ?? "ကုန်ကြမ်းညှိနှိုင်းမှု ဖျက်သိမ်းခြင်း မအောင်မြင်ပါ။";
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
        /// The first failing check sets ErrorMessage and returns false, with request left null.
        /// Negative input is rejected before the shared quantity rules are checked.
        /// </summary>
        private bool ValidateForm(out RmAdjustmentRequestModel? request)
        {
            request = null;
            ErrorMessage = string.Empty;

            if (SelectedReceipt is null)
            {
                ErrorMessage = "ပစ္စည်း လက်ခံမှု ရွေးချယ်ရန် လိုအပ်ပါသည်။";
                return false;
            }

            if (AdjustmentDate is null)
            {
                ErrorMessage = "ရက်စွဲ ထည့်သွင်းရန် လိုအပ်ပါသည်။";
                return false;
            }

            var receivedQty = ReceivedQtyInput ?? 0;
            var damagedQty = DamagedQtyInput ?? 0;
            var qtyToExchange = QtyToExchangeInput ?? 0;

            if (receivedQty < 0 || damagedQty < 0 || qtyToExchange < 0)
            {
                ErrorMessage = "ပမာဏများ သည် ၀ ထက် နည်း၍ မရပါ။";
                return false;
            }

            // Reuses the live warning, so the save-time rules match exactly what the form already
            // shows.
            if (HasQuantityWarning)
            {
                ErrorMessage = QuantityWarning;
                return false;
            }

            // In edit mode the exchange quantity may not fall below what has already been
            // replaced. For example, with 10 replaced, an exchange of 8 is rejected.
            if (IsEditMode && qtyToExchange < QtyReplaced)
            {
                ErrorMessage = $"လဲလှယ်ရန် ပမာဏ သည် ပြန်လည် ရရှိပြီး ပမာဏ ({QtyReplaced:N0}) ထက် နည်း၍ မရပါ။";
                return false;
            }

            // Id is zero when creating. Status is sent only when an edit marks the record as
            // returned and is null otherwise.
            request = new RmAdjustmentRequestModel
            {
                Id = Id,
                PurchaseReceiptId = SelectedReceipt.Id,
                AdjustmentDate = DateOnly.FromDateTime(AdjustmentDate.Value),
                ReceivedQty = receivedQty,
                DamagedQty = damagedQty,
                QtyToExchange = qtyToExchange,
                ExpectedReplacementDate = ExpectedReplacementDate.HasValue
                    ? DateOnly.FromDateTime(ExpectedReplacementDate.Value)
                    : null,
                Reason = Reason,
                Remark = Remark,
                Status = IsEditMode && MarkAsReturned ? "RETURNED" : null
            };

            return true;
        }
    }
}
