/*
 * Holds the fixed content of a result or confirmation dialog and reports which button closed it.
 * The constructor replaces missing input: a blank title becomes the default for the dialog type, a
 * null message becomes empty, and blank confirm text becomes DefaultConfirmButtonText. The
 * constructor never applies DefaultCancelButtonText, so a cancel button appears only when
 * non-blank cancel text is passed in. Confirm and Cancel record the outcome, then call
 * CloseAction.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SmartLedgerAPP.Features.Reusable;

public partial class ResultDialogViewModel : ObservableObject
{
    public const string DefaultConfirmButtonText = "အိုကေ";
    public const string DefaultCancelButtonText = "မလုပ်တော့ပါ";

    private const string DefaultSuccessTitle = "အောင်မြင်ပါသည်";
    private const string DefaultErrorTitle = "အမှားရှိပါသည်";
    private const string DefaultWarningTitle = "အတည်ပြုပါ";

    public ResultDialogViewModel(
        string title,
        string message,
        EnumDialogType dialogType = EnumDialogType.Success,
        string? confirmButtonText = null,
        string? cancelButtonText = null)
    {
        DialogType = dialogType;
        Title = string.IsNullOrWhiteSpace(title) ? DefaultTitleFor(dialogType) : title;
        Message = message ?? string.Empty;
        ConfirmButtonText = string.IsNullOrWhiteSpace(confirmButtonText)
            ? DefaultConfirmButtonText
            : confirmButtonText;
        // Null, empty or blank cancel text makes HasCancelButton false.
        CancelButtonText = cancelButtonText ?? string.Empty;
    }

    public EnumDialogType DialogType { get; }
    public string Title { get; }
    public string Message { get; }
    public string ConfirmButtonText { get; }
    public string CancelButtonText { get; }

    /// <summary>
    /// For Success, Error and Warning exactly one flag is true; any other enum value makes all
    /// three false.
    /// </summary>
    public bool IsSuccess => DialogType == EnumDialogType.Success;
    public bool IsError => DialogType == EnumDialogType.Error;
    public bool IsWarning => DialogType == EnumDialogType.Warning;
    public bool HasCancelButton => !string.IsNullOrWhiteSpace(CancelButtonText);

    /// <summary>
    /// Any type not listed falls back to the success title.
    /// </summary>
    private static string DefaultTitleFor(EnumDialogType dialogType)
        => dialogType switch
        {
            EnumDialogType.Error => DefaultErrorTitle,
            EnumDialogType.Warning => DefaultWarningTitle,
            _ => DefaultSuccessTitle
        };

    /// <summary>
    /// When CloseAction is unset, the commands still record Confirmed but nothing closes.
    /// </summary>
    public Action<bool>? CloseAction { get; set; }
    public bool Confirmed { get; private set; }

    [RelayCommand]
    private void Confirm()
    {
        // Confirmed is set before the callback, so the close handler already sees the outcome.
        Confirmed = true;
        CloseAction?.Invoke(true);
    }

    [RelayCommand]
    private void Cancel()
    {
        Confirmed = false;
        CloseAction?.Invoke(false);
    }
}
