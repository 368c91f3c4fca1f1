/*
 * Provides the dialog's Save, Delete and Cancel commands. Save checks ExpenseType against its data
 * annotations, then creates or updates it depending on IsEditMode. Delete needs edit mode, a
 * positive Id and the user's confirmation. Both send RefreshExpenseTypesMessage through
 * WeakReferenceMessenger and invoke CloseAction when they succeed, and they raise IsSaving for the
 * duration of the API call.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System.ComponentModel.DataAnnotations;
using Domain.Features.ExpenseFeatures.ExpenseTypeFeatures;
using SmartLedgerAPP.Features.Reusable;
using Shared;

namespace SmartLedgerAPP.Features.ExpenseFeatures.ExpenseTypeFeatures;

public partial class ExpenseTypeDialogViewModel
{
    /// <summary>
    /// The toolkit generates a SaveCommand from this method, dropping the Async suffix.
    /// </summary>
    [RelayCommand]
    private async Task SaveAsync()
    {
        var validationContext = new ValidationContext(ExpenseType);
        var validationResults = new List<ValidationResult>();
        // Passing true validates every annotated property, not only the Required ones.
        bool isValid = Validator.TryValidateObject(ExpenseType, validationContext, validationResults, true);

        // An invalid form returns before any API call, so IsSaving never flips.
        if (!isValid)
        {
            ErrorMessage = "ဖောင်တွင်ဖြည့်စွက်ထားသော အချက်အလက်များကို ပြန်လည်စစ်ဆေးပါ။";
            return;
        }

        IsSaving = true;
        ErrorMessage = string.Empty;

        try
        {
            Result<ExpenseTypeResponseModel> result;

            // IsEditMode comes from LoadAsync (true) or InitializeForCreateAsync (false).
            if (IsEditMode)
            {
                result = await _apiService.ExpenseTypeUpdate(ExpenseType);
            }
            else
            {
                result = await _apiService.ExpenseTypeCreate(ExpenseType);
            }

            if (result.IsSuccess)
            {
                // Notify the parent page (List) to refresh
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(new RefreshExpenseTypesMessage());
                
                // Close dialog
                CloseAction?.Invoke();
            }
            else
            {
                // On a failed Result the dialog stays open and shows the returned message.
                ErrorMessage = result.Message;
            }
        }
        catch (Exception ex)
        {
            // Any thrown exception also keeps the dialog open, with a prefix added to the
            // exception text.
            ErrorMessage = "သိမ်းဆည်းခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }
        finally
        {
            // Running in finally clears the busy flag on every path, including exceptions.
            IsSaving = false;
        }
    }

    [RelayCommand]
    private async Task DeleteAsync()
    {
        // Without a loaded record in edit mode there is nothing to delete, so the command silently
        // does nothing.
        if (!IsEditMode || ExpenseType.Id <= 0) return;

        var confirmed = await _dialogService.ConfirmDialogAsync(
            "အတည်ပြုပါ",
            "ဤ အသုံးစရိတ် အမျိုးအစားကို ဖျက်ရန် သေချာပါသလား။",
            "ဖျက်မည်",
            "မလုပ်တော့ပါ");
        
        // Declining the confirmation exits before IsSaving or ErrorMessage change.
        if (!confirmed) return;

        IsSaving = true;
        ErrorMessage = string.Empty;
        try
        {
            var result = await _apiService.ExpenseTypeDelete(ExpenseType.Id);
            if (result.IsSuccess)
            {
                // Notify the parent page (List) to refresh
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(new RefreshExpenseTypesMessage());
                
                // Close dialog
                CloseAction?.Invoke();
            }
            else
            {
                // Failures are shown both inline through ErrorMessage and in a modal error dialog.
                ErrorMessage = result.Message;
                await _dialogService.ShowDialogAsync("ဖျက်ခြင်း မအောင်မြင်ပါ", result.Message, EnumDialogType.Error);
            }
        }
        catch (InvalidOperationException ex)
        {
            // An InvalidOperationException's message is shown as is, without the prefix used for
            // other exceptions.
            ErrorMessage = ex.Message;
            await _dialogService.ShowDialogAsync("ဖျက်ခြင်း မအောင်မြင်ပါ", ex.Message, EnumDialogType.Error);
        }
        catch (Exception ex)
        {
            ErrorMessage = "ဖျက်ခြင်း မအောင်မြင်ပါ: " + ex.Message;
            await _dialogService.ShowDialogAsync("ဖျက်ခြင်း မအောင်မြင်ပါ", ErrorMessage, EnumDialogType.Error);
        }
        finally
        {
            IsSaving = false;
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        // Cancel sends no refresh message, so the list is left unchanged.
        CloseAction?.Invoke();
    }
}
