/*
 * Contract for the app's modal dialogs; every method returns a task that is awaited for a bool.
 */
using System;
using System.Threading.Tasks;
using Shared;
using SmartLedgerAPP.Features.Reusable;

namespace SmartLedgerAPP.Services;

/// <summary>Result, confirm and delete dialogs (implemented by DialogService).</summary>
public interface IDialogService
{
    Task<bool> ShowDialogAsync(string title, string message, EnumDialogType dialogType = EnumDialogType.Success, string? buttonText = null, string? cancelButtonText = null);
    Task<bool> ConfirmDialogAsync(string title, string message, string? okText = null, string? cancelText = null);
    Task<bool> ConfirmDeleteAsync(string itemName);
    /// <summary>
    /// Generic over the result payload, so any API Result can be checked; onSuccess and title are
    /// optional.
    /// </summary>
    Task<bool> ValidateApiResponse<T>(Result<T>? response, Action? onSuccess = null, string title = "");
}
