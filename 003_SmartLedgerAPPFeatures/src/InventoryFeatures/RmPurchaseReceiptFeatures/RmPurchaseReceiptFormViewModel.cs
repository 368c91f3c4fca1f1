/*
 * Drives a goods-receipt form for one raw-material purchase. InitializeAsync loads the staff list
 * and the receipt summary concurrently. SaveAsync checks the entered quantity against the
 * summary's remaining quantity, posts a receipt and replaces Summary with the summary the server
 * returns. The computed properties derive from Summary and ReceivedQty and are re-announced by the
 * partial change hooks. InitializeAsync must run first, because it sets the purchase id and
 * Summary, and SaveAsync does nothing while Summary is null.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Features.InventoryFeatures.RmPurchaseReceiptFeatures;
using Domain.Features.StaffPayrollFeatures.StaffFeatures;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP.Features.InventoryFeatures.RmPurchaseFeatures;
using SmartLedgerAPP.ViewModels;
using CommunityToolkit.Mvvm.Messaging;

namespace SmartLedgerAPP.Features.InventoryFeatures.RmPurchaseReceiptFeatures
{
    public partial class RmPurchaseReceiptFormViewModel : ViewModelBase
    {
        private readonly ApiService _apiService;
        /// <summary>
        /// Set by InitializeAsync and sent as RmPurchaseId with each save; it stays 0 until then.
        /// </summary>
        private int _rmPurchaseId;

        [ObservableProperty]
        private RmPurchaseReceiptSummaryResponseModel? _summary;

        [ObservableProperty]
        private bool _isSaving;

        [ObservableProperty]
        private bool _isLoading;

        [ObservableProperty]
        private decimal? _receivedQty;

        [ObservableProperty]
        private DateTime? _receiptDate = DateTime.Today;

        [ObservableProperty]
        private StaffLookupResponseModel? _selectedReceivedBy;

        [ObservableProperty]
        private DateTime? _revisedExpectedDate;

        [ObservableProperty]
        private string? _remark;

        [ObservableProperty]
        private string _errorMessage = string.Empty;

        [ObservableProperty]
        private string _successMessage = string.Empty;

        /// <summary>
        /// Refilled by InitializeAsync, which clears it first so that repeated initialization does
        /// not duplicate entries.
        /// </summary>
        public ObservableCollection<StaffLookupResponseModel> StaffOptions { get; } = new();

        /// <summary>
        /// Assigned by the hosting view; Close does nothing when it is unset.
        /// </summary>
        public Action? CloseAction { get; set; }

        public RmPurchaseReceiptFormViewModel()
        {
            // Resolved from the application's service provider, so App.Current.Services must be
            // built before this view model is constructed.
            _apiService = App.Current.Services.GetRequiredService<ApiService>();
        }

        public async Task InitializeAsync(int rmPurchaseId)
        {
            _rmPurchaseId = rmPurchaseId;
            IsLoading = true;
            try
            {
                // Both calls start before anything is awaited, so they run concurrently and
                // .Result can be read without blocking after WhenAll. If either throws, the catch
                // sets ErrorMessage and neither result is applied.
                var staffTask = _apiService.GetStaffLookup();
                var summaryTask = _apiService.RmPurchaseReceiptGetSummary(rmPurchaseId);

                await Task.WhenAll(staffTask, summaryTask);

                StaffOptions.Clear();
                // A failed staff lookup leaves the list empty and sets no message; only a summary
                // failure is reported.
                if (staffTask.Result?.IsSuccess == true && staffTask.Result.Data != null)
                {
                    foreach (var s in staffTask.Result.Data)
                    {
                        StaffOptions.Add(s);
                    }
                }

                if (summaryTask.Result?.IsSuccess == true && summaryTask.Result.Data != null)
                {
                    Summary = summaryTask.Result.Data;
                }
                else
                {
                    // Uses a fixed message when the response or its Message is null; Summary keeps
                    // its previous value.
                    ErrorMessage = summaryTask.Result?.Message ?? "အချက်အလက်များ ရှာမတွေ့ပါ။";
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Quantity still outstanding if ReceivedQty were saved, floored at zero. Example:
        /// RemainingQty 100 with 30 entered gives 70; with 120 entered it gives 0, not -20.
        /// </summary>
        public decimal ProjectedRemaining
        {
            get
            {
                if (Summary == null) return 0;
                return Math.Max(0, Summary.RemainingQty - (ReceivedQty ?? 0));
            }
        }

        /// <summary>
        /// True only for a partial receipt, meaning something is entered and something remains.
        /// Example: remaining 100 with 100 entered gives false.
        /// </summary>
        public bool ShowRevisedExpectedDate
        {
            get => ProjectedRemaining > 0 && (ReceivedQty ?? 0) > 0;
        }

        public bool IsReadOnly => Summary == null || Summary.IsFullyReceived || IsCancelled;

        /// <summary>
        /// Full receipt takes precedence, so a fully received purchase never counts as cancelled,
        /// whatever its Status.
        /// </summary>
        public bool IsCancelled => Summary != null && !Summary.IsFullyReceived && Summary.Status == "CANCELLED";

        /// <summary>
        /// False while no summary is loaded, so the empty-history state does not show during
        /// loading.
        /// </summary>
        public bool IsHistoryEmpty => Summary != null && Summary.History.Count == 0;

        /// <summary>
        /// The computed properties have no notifications of their own, so they are re-raised each
        /// time Summary is replaced, including after a save.
        /// </summary>
        partial void OnSummaryChanged(RmPurchaseReceiptSummaryResponseModel? value)
        {
            OnPropertyChanged(nameof(IsHistoryEmpty));
            OnPropertyChanged(nameof(ProjectedRemaining));
            OnPropertyChanged(nameof(ShowRevisedExpectedDate));
            OnPropertyChanged(nameof(IsReadOnly));
            OnPropertyChanged(nameof(IsCancelled));
        }

        partial void OnReceivedQtyChanged(decimal? value)
        {
            OnPropertyChanged(nameof(ProjectedRemaining));
            OnPropertyChanged(nameof(ShowRevisedExpectedDate));
        }

        [RelayCommand]
        private async Task SaveAsync()
        {
            // Clears both messages first so a stale result from an earlier attempt does not
            // linger.
            ErrorMessage = string.Empty;
            SuccessMessage = string.Empty;

            if (Summary == null) return;

            if (ReceivedQty == null || ReceivedQty <= 0)
            {
                ErrorMessage = "လက်ခံသည့် ပမာဏ ထည့်သွင်းရန် လိုအပ်ပါသည်။";
                return;
            }

            // Client-side limit. Example: with 50 remaining, an entry of 60 is rejected before any
            // request is sent.
            if (ReceivedQty > Summary.RemainingQty)
            {
                ErrorMessage = "မှာယူထားသော ပမာဏထက် ပိုမိုလက်ခံ၍မရပါ";
                return;
            }

            IsSaving = true;
            try
            {
                // ReceiptDate falls back to today. The revised expected date is sent only while
                // ShowRevisedExpectedDate holds, so a date entered earlier is dropped when the
                // receipt covers the whole remainder. ReceivedBy is null when no staff member is
                // chosen.
                var request = new RmPurchaseReceiptRequestModel
                {
                    RmPurchaseId = _rmPurchaseId,
                    ReceivedQty = ReceivedQty.Value,
                    ReceiptDate = ReceiptDate != null ? DateOnly.FromDateTime(ReceiptDate.Value) : DateOnly.FromDateTime(DateTime.Today),
                    ReceivedBy = SelectedReceivedBy?.Id,
                    RevisedExpectedDate = (ShowRevisedExpectedDate && RevisedExpectedDate != null) ? DateOnly.FromDateTime(RevisedExpectedDate.Value) : null,
                    Remark = Remark
                };

                var result = await _apiService.RmPurchaseReceiptCreate(request);
                if (result?.IsSuccess == true && result.Data != null)
                {
                    // Setting Summary raises OnSummaryChanged, so IsReadOnly reflects the new
                    // totals. The success message is then chosen by the returned IsFullyReceived.
                    Summary = result.Data;
                    SuccessMessage = Summary.IsFullyReceived ? "လက်ခံပြီးပါပြီ။ အဝယ်စာရင်း အပြည့်အစုံ ရရှိပါပြီ။" : "ပစ္စည်းလက်ခံမှု သိမ်းဆည်းပြီးပါပြီ။";
                    // Resets the entry fields for the next receipt but keeps ReceiptDate and
                    // SelectedReceivedBy.
                    ReceivedQty = null;
                    RevisedExpectedDate = null;
                    Remark = null;

                    // Lets registered purchase lists reload with the new received totals.
                    WeakReferenceMessenger.Default.Send(new RefreshRmPurchasesMessage());
                }
                else
                {
                    ErrorMessage = result?.Message ?? "ပစ္စည်းလက်ခံမှု သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = "လိုင်းချိတ်ဆက်မှု ချို့ယွင်းချက်: " + ex.Message;
            }
            finally
            {
                // Reset in finally so the form becomes usable again after a failure or exception.
                IsSaving = false;
            }
        }

        [RelayCommand]
        private void Close()
        {
            CloseAction?.Invoke();
        }
    }
}
