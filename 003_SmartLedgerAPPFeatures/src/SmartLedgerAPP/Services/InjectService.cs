/*
 * Passes loading show/hide through to ILoadingService and runs serial-code API calls, reporting
 * the outcome through callbacks instead of a return value.
 */
#nullable enable
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Shared;

namespace SmartLedgerAPP.Services;

public class InjectService
{
    private readonly CustomSettingModel _customSetting;
    private readonly ILoadingService _loading;

    public InjectService(IOptionsMonitor<CustomSettingModel> customSetting, ILoadingService loading)
    {
        _customSetting = customSetting.CurrentValue;
        _loading = loading;
    }

    public void EnableLoading(string? message = null) => _loading.Show(message);

    public void DisableLoading() => _loading.Hide();

    /// <summary>
    /// onSuccess runs only when the response is non-null, successful and carries data. Any other
    /// result or an exception goes to onError with the server message or a fixed fallback text, and
    /// is dropped if onError is null.
    /// </summary>
    public async Task FetchNextSerialCodeAsync(Func<Task<Result<string>>> apiCall, Action<string> onSuccess, Action<string>? onError = null)
    {
        try
        {
            var response = await apiCall();
            if (response is not null && response.IsSuccess && response.Data is not null)
            {
                onSuccess(response.Data);
                return;
            }

            var errorMsg = response?.Message ?? "ကုဒ်အသစ်ရယူခြင်း မအောင်မြင်ပါ။";
            onError?.Invoke(errorMsg);
        }
        catch (Exception ex)
        {
            onError?.Invoke($"ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: {ex.Message}");
        }
    }
}
