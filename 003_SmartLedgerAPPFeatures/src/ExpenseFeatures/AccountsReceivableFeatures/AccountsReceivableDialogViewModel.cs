/*
 * Backs a dialog for creating, editing and deleting one accounts-receivable record, holding the
 * form in an AccountsReceivableRequestModel and sending it through ApiService. Callers run
 * InitializeForCreateAsync or LoadAsync(id) first to pick the mode and fill the form, then the
 * view binds to it and to the Save, Delete and Cancel commands. Text fields for the two amounts
 * are parsed back into the model on every change, and the remaining amount and status are kept in
 * step with them. A successful save or delete broadcasts RefreshAccountsReceivablesMessage and
 * invokes CloseAction.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.ExpenseFeatures.AccountsReceivableFeatures;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP.Features.Reusable;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;
using Shared;
using System;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.ExpenseFeatures.AccountsReceivableFeatures
{
    public partial class AccountsReceivableDialogViewModel : ViewModelBase
    {
        private readonly ApiService _apiService;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Replaced as a whole by both initializers, so the properties computed from it are
        /// re-notified by hand after each replacement.
        /// </summary>
        [ObservableProperty]
        private AccountsReceivableRequestModel _receivable = new();


        [ObservableProperty]
        private string _errorMessage = string.Empty;

        [ObservableProperty]
        private bool _isSaving;

        [ObservableProperty]
        private bool _isEditMode;

        /// <summary>
        /// Raw user input; its change handler parses it into Receivable.TotalAmount.
        /// </summary>
        [ObservableProperty]
        private string _totalAmountText = string.Empty;

        [ObservableProperty]
        private string _paidAmountText = string.Empty;

        [ObservableProperty]
        private string _selectedPaymentMethod = "Cash";

        /// <summary>
        /// The picker's fixed choices; the create path and the blank fallback both use "Cash".
        /// </summary>
        public ObservableCollection<string> PaymentMethodList { get; } =
        [
            "Cash",
            "Pay"
        ];

        /// <summary>
        /// Resolves services from the app container, so both must be registered or
        /// GetRequiredService throws.
        /// </summary>
        public AccountsReceivableDialogViewModel()
        {
            _apiService = App.Current.Services.GetRequiredService<ApiService>();
            _dialogService = App.Current.Services.GetRequiredService<IDialogService>();
        }

        /// <summary>
        /// Assigned by whoever shows the dialog; when it is unset, closing does nothing.
        /// </summary>
        public Action? CloseAction { get; set; }

        public string DialogTitle => IsEditMode
            ? "ရရန်ရှိ ပြင်ဆင်ရန်"
            : "ရရန်ရှိ အသစ်ထည့်ရန်";

        public string SaveButtonText => IsEditMode
            ? "ပြင်ဆင်မည်"
            : "သိမ်းမည်";

        /// <summary>
        /// Clamped at zero, so overpayment shows no negative balance: total 100 and paid 150 give
        /// 0.
        /// </summary>
        public decimal RemainingAmount => Math.Max(Receivable.TotalAmount - Receivable.PaidAmount, 0);

        public string StatusText => CalculateStatus(Receivable.TotalAmount, Receivable.PaidAmount);

        /// <summary>
        /// The text fields may already be empty, and then their change handlers do not fire, so the
        /// computed fields are notified explicitly.
        /// </summary>
        public Task InitializeForCreateAsync()
        {
            IsEditMode = false;

            Receivable = new AccountsReceivableRequestModel
            {
                InvoiceDate = DateTime.Today,
                DueDate = DateTime.Today,
                PaymentMethod = "Cash"
            };

            SelectedPaymentMethod = "Cash";
            TotalAmountText = string.Empty;
            PaidAmountText = string.Empty;

            NotifyCalculatedFields();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Edit mode is set before the fetch, so the title and button switch even if the lookup
        /// fails.
        /// </summary>
        public async Task LoadAsync(long id)
        {
            IsEditMode = true;

            var result = await _apiService.GetAccountsReceivableById(id);

            if (result is not null && result.IsSuccess && result.Data is not null)
            {
                var item = result.Data;

                Receivable = new AccountsReceivableRequestModel
                {
                    Id = item.Id,
                    ArCode = item.ArCode,
                    CustomerName = item.CustomerName,
                    InvoiceNo = item.InvoiceNo,
                    InvoiceDate = item.InvoiceDate,
                    DueDate = item.DueDate,
                    TotalAmount = item.TotalAmount,
                    PaidAmount = item.PaidAmount,
                    RemainingAmount = item.RemainingAmount,
                    Status = item.Status,
                    PaymentMethod = item.PaymentMethod,
                    Remark = item.Remark
                };

                // Setting the amount texts runs their change handlers, which write the parsed
                // "0.##" text back into TotalAmount and PaidAmount.
                SelectedPaymentMethod = item.PaymentMethod;
                TotalAmountText = item.TotalAmount.ToString("0.##", CultureInfo.InvariantCulture);
                PaidAmountText = item.PaidAmount.ToString("0.##", CultureInfo.InvariantCulture);

                // The date properties read through Receivable, which was just replaced, so the
                // bound pickers need an explicit change notice.
                OnPropertyChanged(nameof(SelectedInvoiceDate));
                OnPropertyChanged(nameof(SelectedDueDate));

                NotifyCalculatedFields();
            }
            else
            {
                // Prefers the API message and falls back to a fixed text when the result or its
                // message is null.
                ErrorMessage = result?.Message ?? "ရရန်ရှိ အချက်အလက် ရှာမတွေ့ပါ။";
            }
        }

        /// <summary>
        /// Shows today when the model holds DateTime's default value; a null from the picker is
        /// ignored and the time part is dropped.
        /// </summary>
        public DateTimeOffset? SelectedInvoiceDate
        {
            get => new DateTimeOffset(Receivable.InvoiceDate == default ? DateTime.Today : Receivable.InvoiceDate);
            set
            {
                if (value.HasValue)
                {
                    Receivable.InvoiceDate = value.Value.DateTime.Date;
                    OnPropertyChanged(nameof(SelectedInvoiceDate));
                }
            }
        }

        public DateTimeOffset? SelectedDueDate
        {
            get => new DateTimeOffset(Receivable.DueDate == default ? DateTime.Today : Receivable.DueDate);
            set
            {
                if (value.HasValue)
                {
                    Receivable.DueDate = value.Value.DateTime.Date;
                    OnPropertyChanged(nameof(SelectedDueDate));
                }
            }
        }

        partial void OnIsEditModeChanged(bool value)
        {
            OnPropertyChanged(nameof(DialogTitle));
            OnPropertyChanged(nameof(SaveButtonText));
        }

        /// <summary>
        /// Invalid text becomes 0 rather than an error, so the Save check on TotalAmount catches a
        /// missing total.
        /// </summary>
        partial void OnTotalAmountTextChanged(string value)
        {
            Receivable.TotalAmount = ParseAmount(value);
            NotifyCalculatedFields();
        }

        partial void OnPaidAmountTextChanged(string value)
        {
            Receivable.PaidAmount = ParseAmount(value);
            NotifyCalculatedFields();
        }

        /// <summary>
        /// A blank selection falls back to "Cash" in the model, while the selected value itself is
        /// left as is.
        /// </summary>
        partial void OnSelectedPaymentMethodChanged(string value)
        {
            Receivable.PaymentMethod = string.IsNullOrWhiteSpace(value) ? "Cash" : value;
        }

        /// <summary>
        /// Fills the derived fields first so they reflect the current amounts, then validates every
        /// property before the positive-total check.
        /// </summary>
        [RelayCommand]
        private async Task SaveAsync()
        {
            Receivable.RemainingAmount = RemainingAmount;
            Receivable.Status = StatusText;
            Receivable.PaymentMethod = SelectedPaymentMethod;

            var validationContext = new ValidationContext(Receivable);

            if (!Validator.TryValidateObject(
                Receivable,
                validationContext,
                null,
                true))
            {
                ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
                return;
            }

            if (Receivable.TotalAmount <= 0)
            {
                ErrorMessage = "စုစုပေါင်း ပမာဏ ထည့်သွင်းရန် လိုအပ်ပါသည်။";
                return;
            }

            // IsSaving stays true across the API call and is reset in finally on every path,
            // including exceptions.
            IsSaving = true;
            ErrorMessage = string.Empty;

            try
            {
                Result<AccountsReceivableResponseModel> result;

                // The mode picks update or create; both take the same model.
                if (IsEditMode)
                {
                    result = await _apiService.AccountsReceivableUpdate(Receivable);
                }
                else
                {
                    result = await _apiService.AccountsReceivableCreate(Receivable);
                }

                if (result.IsSuccess)
                {
                    // Lets any list listening for this message reload before the dialog closes.
                    WeakReferenceMessenger.Default.Send(
                        new RefreshAccountsReceivablesMessage());

                    CloseAction?.Invoke();
                }
                else
                {
                    ErrorMessage = result.Message;
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = "သိမ်းဆည်းခြင်း မအောင်မြင်ပါ: " + ex.Message;
            }
            finally
            {
                IsSaving = false;
            }
        }

        /// <summary>
        /// Only a loaded record with a positive Id can be deleted, and only after the user
        /// confirms.
        /// </summary>
        [RelayCommand]
        private async Task DeleteAsync()
        {
            if (!IsEditMode || Receivable.Id <= 0)
            {
                return;
            }

            var confirm = await _dialogService.ConfirmDialogAsync(
                "အတည်ပြုပါ",
                "ဤ ရရန်ရှိ စာရင်းကို ဖျက်ရန် သေချာပါသလား။",
                "ဖျက်မည်",
                "မလုပ်တော့ပါ"
            );

            if (!confirm)
            {
                return;
            }

            IsSaving = true;
            ErrorMessage = string.Empty;

            try
            {
                var result = await _apiService.AccountsReceivableDelete(Receivable.Id);

                if (result.IsSuccess)
                {
                    WeakReferenceMessenger.Default.Send(
                        new RefreshAccountsReceivablesMessage());

                    CloseAction?.Invoke();
                }
                else
                {
                    // Failures are shown both in the form and in an error dialog.
                    ErrorMessage = result.Message;

                    await _dialogService.ShowDialogAsync(
                        "ဖျက်ခြင်း မအောင်မြင်ပါ",
                        result.Message,
                        EnumDialogType.Error
                    );
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = "ဖျက်ခြင်း မအောင်မြင်ပါ: " + ex.Message;

                await _dialogService.ShowDialogAsync(
                    "ဖျက်ခြင်း မအောင်မြင်ပါ",
                    ErrorMessage,
                    EnumDialogType.Error
                );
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
        /// Commas are stripped before an invariant-culture parse, so "1,250.50" gives 1250.50;
        /// blank or unparsable text gives 0 and a leading minus passes through.
        /// </summary>
        private static decimal ParseAmount(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return 0;
            }

            if (!decimal.TryParse(
                text.Replace(",", string.Empty),
                NumberStyles.Number,
                CultureInfo.InvariantCulture,
                out var value))
            {
                return 0;
            }

            return value;
        }

        /// <summary>
        /// No payment wins first, so total 0 and paid 0 give the first status; total 100 with paid
        /// 40 gives the second, and paid 100 or more gives the third.
        /// </summary>
        private static string CalculateStatus(decimal totalAmount, decimal paidAmount)
        {
            if (paidAmount <= 0)
            {
                return "မပေးရသေး";
            }

            if (paidAmount < totalAmount)
            {
                return "တစိတ်တပိုင်း";
            }

            return "ပေးပြီး";
        }

        /// <summary>
        /// Copies the computed values into the model before raising change notices, so the model
        /// and the bound labels agree.
        /// </summary>
        private void NotifyCalculatedFields()
        {
            Receivable.RemainingAmount = RemainingAmount;
            Receivable.Status = StatusText;

            OnPropertyChanged(nameof(RemainingAmount));
            OnPropertyChanged(nameof(StatusText));
        }
    }
}
