/*
 * Backs a form that creates, edits or deletes one expense record through ApiService. The view
 * binds to the observable properties, and calls InitializeForCreate or InitializeForEditAsync
 * first to seed the expense type or load a stored record by id. CreateAsync and UpdateAsync both
 * run ValidateForm, which checks the fields and builds the request model; UpdateAsync then adds
 * the current Id to that request. When a create, update or delete succeeds, a
 * RefreshExpenseRecordsMessage is broadcast and CloseAction closes the form. Failures are shown
 * through ErrorMessage instead of being thrown.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.ExpenseFeatures.ExpenseRecordFeatures;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.ExpenseFeatures.ExpenseRecordFeatures
{
    /// <summary>
    /// အသုံးစရိတ် မှတ်တမ်း ပုံစံ ဖန်တီး/ပြင်ဆင် ViewModel
    /// </summary>
    public partial class ExpenseRecordFormViewModel : ViewModelBase
    {
        private readonly ApiService _apiService;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Both services come from the App.Current container, so App.Current must already be set
        /// and both services registered, or GetRequiredService throws during construction.
        /// </summary>
        public ExpenseRecordFormViewModel()
        {
            _apiService = App.Current!.Services.GetRequiredService<ApiService>();
            _dialogService = App.Current!.Services.GetRequiredService<IDialogService>();
        }

        // ===== ID =====
        [ObservableProperty]
        private int _id;

        // ===== Expense No (read-only, server-generated) =====
        [ObservableProperty]
        private string _expenseNo = string.Empty;

        // ===== Expense Date =====
        [ObservableProperty]
        private DateTime? _expenseDate = DateTime.Today;

        // ===== Expense Title =====
        [ObservableProperty]
        private string _expenseTitle = string.Empty;

        // ===== Expense Type =====
        public ObservableCollection<ExpenseTypeChoice> ExpenseTypes { get; } = new()
        {
            new("ProductionExpense", "ထုတ်လုပ်မှု အသုံးစရိတ်"),
            new("SellingExpense", "ရောင်းချမှု အသုံးစရိတ်"),
            new("AdministrativeExpense", "အုပ်ချုပ်ရေး အသုံးစရိတ်"),
            new("TransportationExpense", "သယ်ယူပို့ဆောင်ရေး အသုံးစရိတ်"),
            new("MaintenanceExpense", "ပြုပြင်ထိန်းသိမ်းမှု အသုံးစရိတ်"),
            new("OtherExpense", "အခြား အသုံးစရိတ်")
        };

        /// <summary>
        /// Starts as null and is set only by the two initialize methods, so a form that skips them
        /// fails validation on the expense type check.
        /// </summary>
        [ObservableProperty]
        private ExpenseTypeChoice? _selectedExpenseType;

        // ===== Description =====
        [ObservableProperty]
        private string? _description;

        // ===== Amount =====
        [ObservableProperty]
        private decimal? _amount;

        // ===== Tax =====
        [ObservableProperty]
        private decimal? _tax;

        // ===== Total Amount (read-only, computed) =====
public decimal TotalAmount => Amount.GetValueOrDefault() + Tax.GetValueOrDefault();

// Property change ဖြစ်တိုင်း TotalAmount ကို refresh
partial void OnAmountChanged(decimal? value) => OnPropertyChanged(nameof(TotalAmount));
/// <summary>
/// TotalAmount has no backing field, so these hooks raise its change notification whenever either
/// input changes; for example, Amount 100 with Tax null shows a total of 100.
/// </summary>
partial void OnTaxChanged(decimal? value) => OnPropertyChanged(nameof(TotalAmount));
        // ===== Payee Name =====
        [ObservableProperty]
        private string _payeeName = string.Empty;

        // ===== Payee Address =====
        [ObservableProperty]
        private string? _payeeAddress;

        // ===== Payment Method =====
        public ObservableCollection<string> PaymentMethods { get; } = new(ExpensePaymentMethod.All);

        /// <summary>
        /// This is a plain string that is not tied to PaymentMethods, and edit loading assigns
        /// whatever value the server returns.
        /// </summary>
        [ObservableProperty]
        private string _paymentMethod = "Cash";

        // ===== Cash / Bank Account =====
        [ObservableProperty]
        private string? _cashBankAccount;

        // ===== Reference No =====
        [ObservableProperty]
        private string? _referenceNo;

        // ===== Department =====
        [ObservableProperty]
        private string? _department;

        // ===== Status =====
        public ObservableCollection<string> Statuses { get; } = new(Domain.Features.ExpenseFeatures.ExpenseRecordFeatures.ExpenseStatus.All);

        [ObservableProperty]
        private string _status = "Draft";

        // ===== Remark =====
        [ObservableProperty]
        private string? _remark;

        // ===== State =====
        [ObservableProperty]
        private string _errorMessage = string.Empty;

        /// <summary>
        /// Set to true around each API call and reset in a finally block, so it goes back to false
        /// even when the call throws.
        /// </summary>
        [ObservableProperty]
        private bool _isSaving;

        /// <summary>
        /// Only InitializeForEditAsync sets this, and nothing in this class clears it afterwards.
        /// </summary>
        [ObservableProperty]
        private bool _isEditMode;

        // Back button နှိပ်ရင် View က CloseAction ကို set လုပ်ထားပေးရ
        public Action? CloseAction { get; set; }

        /// <summary>
        /// အသစ်ဖန်တီးမဲ့ အရာအတွက် default တန်ဖိုးများ
        /// </summary>
        public void InitializeForCreate()
        {
            // First() would throw on an empty collection, but ExpenseTypes is filled with six
            // choices when the object is created.
            SelectedExpenseType = ExpenseTypes.First();
        }

        /// <summary>
        /// ရှိပြီးသား အသုံးစရိတ် မှတ်တမ်း ကို Id ဖြင့် ဆွဲယူ၍ ပုံစံအပြည့်အစုံ ဖြည့်ပေးမည်
        /// </summary>
        public async Task InitializeForEditAsync(int expenseRecordId)
        {
            // Set before the fetch, so the form stays in edit mode even if loading then fails.
            IsEditMode = true;

            try
            {
                Domain.Features.ExpenseFeatures.ExpenseRecordFeatures.ExpenseRecordResponseModel? data;
                var result = await _apiService.GetExpenseRecordById(expenseRecordId);

                // A null result, an unsuccessful result or missing data all leave the fields at
                // their defaults and show the server message or a fallback text.
                if (result == null || !result.IsSuccess || result.Data == null)
                {
                    ErrorMessage = result?.Message ?? "အချက်အလက်များ ရှာမတွေ့ပါ။";
                    return;
                }

                data = result.Data;

                Id = data.Id;
                ExpenseNo = data.ExpenseNo;
                // The server's DateOnly becomes a midnight DateTime so it fits the nullable
                // DateTime property.
                ExpenseDate = data.ExpenseDate.ToDateTime(TimeOnly.MinValue);
                ExpenseTitle = data.ExpenseTitle;
                // An unknown type code falls back to the first choice instead of null, so
                // validation never rejects a loaded record for its type.
                SelectedExpenseType = ExpenseTypes.FirstOrDefault(x => x.Code == data.ExpenseType) ?? ExpenseTypes.First();
                Description = data.Description;
                Amount = data.Amount;
                Tax = data.Tax;
                PayeeName = data.PayeeName;
                PayeeAddress = data.PayeeAddress;
                PaymentMethod = data.PaymentMethod;
                CashBankAccount = data.CashBankAccount;
                ReferenceNo = data.ReferenceNo;
                Department = data.Department;
                Status = data.Status;
                Remark = data.Remark;
            }
            catch (Exception ex)
            {
                // Any exception is caught and shown, and fields assigned before the throw keep
                // their new values.
                ErrorMessage = $"ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: {ex.Message}";
            }
        }

        /// <summary>
        /// Checks run in a fixed order. The first failing check sets ErrorMessage and returns false
        /// with request left null. On success, ErrorMessage is empty and request is filled.
        /// </summary>
        private bool ValidateForm(out ExpenseRecordRequestModel? request)
        {
            request = null;
            ErrorMessage = string.Empty;

            if (string.IsNullOrWhiteSpace(ExpenseTitle))
            {
                ErrorMessage = "အသုံးစရိတ် ခေါင်းစဉ် ထည့်သွင်းရန် လိုအပ်ပါသည်။";
                return false;
            }

            if (SelectedExpenseType is null)
            {
                ErrorMessage = "အသုံးစရိတ် အမျိုးအစား ရွေးချယ်ရန် လိုအပ်ပါသည်။";
                return false;
            }

            // A null Amount counts as 0 and is rejected. A null Tax also counts as 0 but passes,
            // because only negative tax is refused.
            if (Amount.GetValueOrDefault() <= 0)
            {
                ErrorMessage = "ပမာဏ သည် ၀ ထက် ကြီးရပါမည်။";
                return false;
            }

            if (Tax.GetValueOrDefault() < 0)
            {
                ErrorMessage = "အခွန် သည် ၀ ထက် နည်း၍ မရပါ။";
                return false;
            }

            if (string.IsNullOrWhiteSpace(PayeeName))
            {
                ErrorMessage = "ငွေပေးရမည့်သူ အမည် ထည့်သွင်းရန် လိုအပ်ပါသည်။";
                return false;
            }

            // Only the title and payee name are trimmed, a null date becomes today, and the
            // nullable amounts become numbers; for example, Amount 250 with Tax null is sent as
            // Amount 250 and Tax 0.
            request = new ExpenseRecordRequestModel
            {
                ExpenseDate = DateOnly.FromDateTime(ExpenseDate ?? DateTime.Today),
                ExpenseTitle = ExpenseTitle.Trim(),
                ExpenseType = SelectedExpenseType.Code,
                Description = Description,
                Amount = Amount.GetValueOrDefault(),
                Tax = Tax.GetValueOrDefault(),
                PayeeName = PayeeName.Trim(),
                PayeeAddress = PayeeAddress,
                PaymentMethod = PaymentMethod,
                CashBankAccount = CashBankAccount,
                ReferenceNo = ReferenceNo,
                Department = Department,
                Status = Status,
                Remark = Remark
            };

            return true;
        }

        [RelayCommand]
        private async Task CreateAsync()
        {
            // If validation fails, the method returns before IsSaving changes and leaves the
            // validation message on screen.
            if (!ValidateForm(out var request)) return;

            IsSaving = true;
            ErrorMessage = string.Empty;

            try
            {
                // The null-forgiving operator holds because ValidateForm always fills request when
                // it returns true.
                var result = await _apiService.ExpenseRecordCreate(request!);

                if (result != null && result.IsSuccess)
                {
                    // The refresh message is sent before the form closes, so listeners holding the
                    // record list can reload it.
                    WeakReferenceMessenger.Default.Send(new RefreshExpenseRecordsMessage());
                    CloseAction?.Invoke();
                    return;
                }

                // Reached when the call returns null or reports no success, and the form stays
                // open for another try.
                ErrorMessage = result?.Message ?? "အသုံးစရိတ် မှတ်တမ်း သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
            if (!ValidateForm(out var request)) return;

            // ValidateForm never sets Id, so it is copied here from the loaded record before
            // sending.
            request!.Id = Id;

            IsSaving = true;
            ErrorMessage = string.Empty;

            try
            {
                var result = await _apiService.ExpenseRecordUpdate(request);

                if (result != null && result.IsSuccess)
                {
                    WeakReferenceMessenger.Default.Send(new RefreshExpenseRecordsMessage());
                    CloseAction?.Invoke();
                    return;
                }

                ErrorMessage = result?.Message ?? "အသုံးစရိတ် မှတ်တမ်း ပြင်ဆင်မှု သိမ်းဆည်းခြင်း မအောင်မြင်ပါ။";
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
            // Id is positive only when a record has been loaded, so a create-mode form stops here.
            if (Id <= 0)
            {
                ErrorMessage = "ဖျက်သိမ်းရန် အသုံးစရိတ် မှတ်တမ်း ID ရှာမတွေ့ပါ။";
                return;
            }

            // If the user declines the confirmation, the method returns without changing IsSaving
            // or ErrorMessage.
            if (!await _dialogService.ConfirmDeleteAsync("အသုံးစရိတ် မှတ်တမ်း"))
                return;

            IsSaving = true;
            ErrorMessage = string.Empty;

            try
            {
                // The delete uses only Id, not the form fields, so unsaved edits do not matter and
                // validation is skipped.
                var result = await _apiService.ExpenseRecordDelete(Id);

                if (result != null && result.IsSuccess)
                {
                    WeakReferenceMessenger.Default.Send(new RefreshExpenseRecordsMessage());
                    CloseAction?.Invoke();
                    return;
                }

                ErrorMessage = result?.Message ?? "အသုံးစရိတ် မှတ်တမ်း ဖျက်သိမ်းခြင်း မအောင်မြင်ပါ။";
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
            // Closes without saving and without sending a refresh message.
            CloseAction?.Invoke();
        }
    }
}
