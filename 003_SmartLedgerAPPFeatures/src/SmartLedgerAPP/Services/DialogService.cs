/*
 * Shows result and confirmation dialogs on the UI thread and turns the user's choice into a
 * Task<bool>. ShowDialogAsync is the single entry that marshals to the UI thread. The confirm and
 * delete helpers only fill in dialog type and button texts, and ValidateApiResponse maps an API
 * Result to a dialog plus a pass/fail flag.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Shared;
using SmartLedgerAPP.Features.Reusable;

namespace SmartLedgerAPP.Services;

public class DialogService : IDialogService
{
    private const string GenericErrorMessage = "တောင်းဆိုမှု ဆောင်ရွက်နေစဉ် အမှားတစ်ခု ဖြစ်ပွားခဲ့ပါသည်။";
    private const string DeleteDialogTitle = "ဖျက်သိမ်းမည်လား";
    private const string DeleteDialogMessage = "ဤ{0}ကို ဖျက်သိမ်းမှာ သေချာပါသလား။";
    private const string DeleteConfirmButtonText = "ဖျက်မည်";

    public Task<bool> ShowDialogAsync(string title, string message, EnumDialogType dialogType = EnumDialogType.Success, string? buttonText = null, string? cancelButtonText = null)
    {
        if (Dispatcher.UIThread.CheckAccess())
        {
            return ShowCoreAsync(title, message, dialogType, buttonText, cancelButtonText);
        }

        // Off the UI thread the dialog is posted to the dispatcher, and this TaskCompletionSource
        // carries its result or exception back to the caller.
        var marshalled = new TaskCompletionSource<bool>();
        Dispatcher.UIThread.Post(async () =>
        {
            try
            {
                marshalled.SetResult(await ShowCoreAsync(title, message, dialogType, buttonText, cancelButtonText));
            }
            catch (Exception ex)
            {
                marshalled.SetException(ex);
            }
        });
        return marshalled.Task;
    }

    public Task<bool> ConfirmDialogAsync(string title, string message, string? okText = null, string? cancelText = null)
    {
        // A blank cancelText is replaced with a fixed label, so a cancel text is always passed on.
        return ShowDialogAsync(title, message, EnumDialogType.Warning, okText, string.IsNullOrWhiteSpace(cancelText) ? "မလုပ်တော့ပါ" : cancelText);
    }

    public Task<bool> ConfirmDeleteAsync(string itemName)
    {
        // itemName fills the {0} placeholder in DeleteDialogMessage.
        return ConfirmDialogAsync(DeleteDialogTitle, string.Format(DeleteDialogMessage, itemName), okText: DeleteConfirmButtonText);
    }

    /// <summary>
    /// On success the message dialog is awaited before onSuccess runs, so the callback fires only
    /// after the user closes it; a success with a blank message shows no dialog. Null responses and
    /// failures show an error, falling back to GenericErrorMessage, and return false.
    /// </summary>
    public async Task<bool> ValidateApiResponse<T>(Result<T>? response, Action? onSuccess = null, string messageTitle = "")
    {
        if (response is null)
        {
            await ShowDialogAsync(messageTitle, GenericErrorMessage, EnumDialogType.Error);
            return false;
        }

        if (response.IsSuccess)
        {
            if (!string.IsNullOrWhiteSpace(response.Message))
            {
                await ShowDialogAsync(messageTitle, response.Message, EnumDialogType.Success);
            }

            onSuccess?.Invoke();
            return true;
        }

        var errorMessage = string.IsNullOrWhiteSpace(response.Message) ? GenericErrorMessage : response.Message;
        await ShowDialogAsync(messageTitle, errorMessage, EnumDialogType.Error);
        return false;
    }

    private static async Task<bool> ShowCoreAsync(string title, string message, EnumDialogType dialogType, string? buttonText, string? cancelButtonText)
    {
        var viewModel = new ResultDialogViewModel(title, message, dialogType, buttonText, cancelButtonText);
        var dialog = new ResultDialog { DataContext = viewModel };
        var owner = ResolveOwner();

        if (owner is not null)
        {
            return await dialog.ShowDialog<bool>(owner);
        }

        var closed = new TaskCompletionSource<bool>();
        // Without an owner the dialog is shown non-modally, and its view model's Confirmed flag
        // becomes the result once it closes.
        dialog.Closed += (_, _) => closed.TrySetResult(viewModel.Confirmed);
        dialog.Show();
        return await closed.Task;
    }

    private static Window? ResolveOwner()
    {
        // Prefers the active window so a dialog opened from another dialog sits above it; falls
        // back to MainWindow, and gives null outside a desktop lifetime.
        return Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime
            ? lifetime.Windows.FirstOrDefault(w => w.IsActive) ?? lifetime.MainWindow
            : null;
    }
}
