/*
 * Holds the expense type dialog's state: the request model being edited, an edit-mode flag, a
 * saving flag and the error text. Its services come from App.Current.Services rather than
 * constructor parameters. A caller runs InitializeForCreateAsync or LoadAsync to set the mode and
 * data, and it sets CloseAction so the commands can close the window.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Domain.Features.ExpenseFeatures.ExpenseTypeFeatures;
using Admin.App.Apis;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;

using Microsoft.Extensions.DependencyInjection;

namespace SmartLedgerAPP.Features.ExpenseFeatures.ExpenseTypeFeatures;

public partial class ExpenseTypeDialogViewModel : ViewModelBase
{
    private readonly ApiService _apiService;
    private readonly IDialogService _dialogService;

    public string DialogTitle => IsEditMode ? "အသုံးစရိတ် အမျိုးအစား ပြင်ဆင်ရန်" : "အသုံးစရိတ် အမျိုးအစား အသစ်ထည့်ရန်";
    public string SaveButtonText => IsEditMode ? "ပြင်ဆင်မည်" : "သိမ်းမည်";

    [ObservableProperty]
    private bool _isSaving;

    [ObservableProperty]
    private bool _isEditMode;

    [ObservableProperty]
    private ExpenseTypeRequestModel _expenseType = new();

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    public ExpenseTypeDialogViewModel()
    {
        // GetRequiredService throws if either service is not registered in the app container.
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _dialogService = App.Current.Services.GetRequiredService<IDialogService>();
    }

    public System.Action? CloseAction { get; set; }

    /// <summary>
    /// DialogTitle and SaveButtonText are computed and raise no notifications of their own, so they
    /// are raised here whenever the mode changes.
    /// </summary>
    partial void OnIsEditModeChanged(bool value)
    {
        OnPropertyChanged(nameof(DialogTitle));
        OnPropertyChanged(nameof(SaveButtonText));
    }

    public async Task InitializeForCreateAsync()
    {
        IsEditMode = false;
        // A fresh model drops any values left from an earlier use of the dialog.
        ExpenseType = new ExpenseTypeRequestModel();

        // Fetch next serial code
        var prefix = $"EP-{DateTime.Now:yyyyMMdd}";
        // The prefix is EP- followed by today's local date as yyyyMMdd.
        var serialResult = await _apiService.GetNextSerialCode(prefix);
        // If the serial lookup fails, the code is left empty and no error is shown.
        if (serialResult != null && serialResult.IsSuccess && serialResult.Data != null)
        {
            ExpenseType.ExpenseTypeCode = serialResult.Data;
            // Setting a member of the existing model does not raise ExpenseType's change
            // notification, so it is raised manually.
            OnPropertyChanged(nameof(ExpenseType));
        }
    }

    public async Task LoadAsync(long id)
    {
        // Edit mode is set before the fetch, so the title reads as edit even if loading fails.
        IsEditMode = true;

        var result = await _apiService.GetExpenseTypeById(id);
        if (result != null && result.IsSuccess && result.Data != null)
        {
            // Copies the response into a new request model, and assigning the property raises the
            // change notification.
            ExpenseType = new ExpenseTypeRequestModel
            {
                Id = result.Data.Id,
                ExpenseTypeCode = result.Data.ExpenseTypeCode,
                ExpenseTypeName = result.Data.ExpenseTypeName,
                Remark = result.Data.Remark
            };
        }
        else
        {
            // A fallback message is used when the call returns null.
            ErrorMessage = result?.Message ?? "အသုံးစရိတ် အမျိုးအစား အချက်အလက် ရှာမတွေ့ပါ။";
        }
    }
}
