using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Features.StaffPayrollFeatures.SalaryPayoutFeatures;
using SmartLedgerAPP.Features.Reusable.DataList;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.SalaryPayoutFeatures;

/// <summary>လစာ ထုတ်ပေးခြင်း / Salary Payout Management — ရွေးထားသောလ၏ ဝန်ထမ်းစာရင်း paginated ကြည့်ရှုခြင်း၊ လစာ အားလုံး တွက်ချက်ခြင်းနှင့် တန်း အသေးစိတ် ဝင်းဒိုး ဖွင့်ခြင်း။</summary>
public partial class SalaryPayoutListViewModel : ViewModelBase, ITabRefreshable
{
    private readonly ApiService _apiService;                                            // API ခေါ်သော ဝန်ဆောင်မှု
    private readonly IDialogService _dialogService;                                       // မေးခွန်း ဒိုင်ယာလော့ဂ်

    public DataListViewModel<SalaryPayoutRowViewModel> DataGrid { get; }                 // server paginated တန်းများ ပြမည့် DataGrid မော်ဒယ်

    /// <summary>လက်ရှိ ရွေးထားသော နှစ်။</summary>
    [ObservableProperty]
    private int _selectedYear;

    /// <summary>လက်ရှိ ရွေးထားသော လ (၁–၁၂)။</summary>
    [ObservableProperty]
    private int _selectedMonth;

    /// <summary>လ ဖော်ပြချက် (ဥပမာ — "MAY 2026")။</summary>
    [ObservableProperty]
    private string _monthLabel = string.Empty;

    /// <summary>နောက်လ ဆက်သွားနိုင်မနိုင် — ယနေ့လ ထက် ရှေ့မရောက်။</summary>
    private bool CanGoNext()
    {
        // Today is read on each query, but the button only re-evaluates when year or month
        // changes, so crossing into a new month while the screen is open does not enable it by
        // itself.
        var today = DateTime.Today;
        return SelectedYear < today.Year
               || (SelectedYear == today.Year && SelectedMonth < today.Month);
    }

    [ObservableProperty]
    private string _errorMessage = string.Empty;                                       // အဆင်မပြေ အကြောင်း ပြန်ကြားရာ နေရာ
    [ObservableProperty]
    private string _successMessage = string.Empty;                                     // အောင်မြင်ကြောင်း အကျဉ်းချုပ်

    /// <summary>လစာ အားလုံး တွက်ချက်နေစဉ် — ခလုတ် ထပ်နှိပ်ခြင်းမှ ကာကွယ်မည်။</summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(CalculateAllCommand))]
    private bool _isCalculatingAll;

    public SalaryPayoutListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();             // DI မှ API ဝန်ဆောင်မှု ရယူ
        _dialogService = App.Current.Services.GetRequiredService<IDialogService>();      // DI မှ ဒိုင်ယာလော့ဂ် ဝန်ဆောင်မှု ရယူ

        // ဖွင့်ခြင်းကတည်း လက်ရှိလ — အချက်အလက်မရှိသေး၊ တက်ဘ်ပွင့်မှ ပရိုဂရမ်က ခေါ်မည်
        var today = DateOnly.FromDateTime(DateTime.Today);
        SelectedYear = today.Year;
        SelectedMonth = today.Month;
        RebuildMonthLabel();

        // The grid is created after the month is set, so its first server request, made through
        // RefreshAsync, asks for the current month.
        DataGrid = new DataListViewModel<SalaryPayoutRowViewModel>(ServerReloadAsync);   // server paginated ဒေတာ ဆွဲယူမည့် DataList
    }

    /// <summary>
    /// CanGoNext depends on both year and month, so every change to either must re-query
    /// NextMonthCommand, or the Next button keeps a stale enabled state.
    /// </summary>
    partial void OnSelectedYearChanged(int value) => NextMonthCommand.NotifyCanExecuteChanged();

    partial void OnSelectedMonthChanged(int value) => NextMonthCommand.NotifyCanExecuteChanged();

    /// <summary>ရွေးထားသော လ အတွက် ခေါင်းစဉ် တည်ဆောက်ပြီး အောင်မြင်ကြောင်း စာ ဖယ်ရှားမည်။</summary>
    private void RebuildMonthLabel()
    {
        // A success summary belongs to the month it was calculated for, so it is cleared whenever
        // the month changes.
        SuccessMessage = string.Empty;
        // Invariant culture keeps month names in English whatever the system culture, e.g. year
        // 2026 and month 5 give "MAY 2026".
        MonthLabel = new DateOnly(SelectedYear, SelectedMonth, 1)
            .ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture)
            .ToUpperInvariant();
    }

    /// <summary>တက်ဘ် ဖွင့်သည်နှင့် ရွေးထားသော လ ဒေတာ ပြန်ဆွဲယူမည်။</summary>
    public Task RefreshAsync() => DataGrid.ReloadServerDataAsync();

    [RelayCommand]
    private async Task PreviousMonthAsync()
    {
        // Stepping from the first of the month lets AddMonths roll the year, e.g. January 2026
        // becomes December 2025.
        var previous = new DateOnly(SelectedYear, SelectedMonth, 1).AddMonths(-1);               // ယခင်လ သို့ ပြောင်းမည်
        SelectedYear = previous.Year;
        SelectedMonth = previous.Month;
        RebuildMonthLabel();
        await DataGrid.ReloadServerDataAsync();                                                 // လ ပြောင်းပြီး ဒေတာ ပြန်ဆွဲယူမည်
    }

    /// <summary>
    /// Only forward navigation is capped at the current month; going back has no lower bound.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanGoNext))]
    private async Task NextMonthAsync()
    {
        var next = new DateOnly(SelectedYear, SelectedMonth, 1).AddMonths(1);                   // နောက်လ သို့ ပြောင်းမည်
        SelectedYear = next.Year;
        SelectedMonth = next.Month;
        RebuildMonthLabel();
        await DataGrid.ReloadServerDataAsync();                                                 // လ ပြောင်းပြီး ဒေတာ ပြန်ဆွဲယူမည်
    }

    /// <summary>DataList ၏ search / order / paging နှင့် ရွေးထားသော လ ဖြင့် server မှ ဝန်ထမ်း တန်းများ တစ်စာမျက်နှာ ဆွဲယူမည်။</summary>
    private async Task<PagedResult<SalaryPayoutRowViewModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            ErrorMessage = string.Empty;                                                          // ယခင် အမှား စာ ဖယ်ရှားမည်

            var request = new SalaryPayoutListRequestModel                                        // DataList ၏ pageSetting နှင့် ရွေးထားသော လ
            {
                PageSetting = pageSetting,                                                        // DataList ၏ search / order / page
                Year = SelectedYear,                                                              // ရွေးထားသော နှစ်
                Month = SelectedMonth                                                             // ရွေးထားသော လ
            };

            var apiResponse = await _apiService.SalaryPayoutListPaginated(request);              // API မှ paginated စာရင်း ရယူ
            if (apiResponse is { IsSuccess: true, Data: not null })                               // အောင်မြင်ပြီး ဒေတာ ရှိလျှင်
            {
                var rows = new List<SalaryPayoutRowViewModel>();
                foreach (var item in apiResponse.Data.DataList ?? [])
                {
                    // Each row keeps the year and month current at load time, so its details stay
                    // on the month it was listed under.
                    var row = new SalaryPayoutRowViewModel(_apiService, _dialogService, item.StaffId, item.StaffCode, item.StaffName, item.Position, SelectedYear, SelectedMonth);  // ရွေးထားသော လ အတွက် ဝန်ထမ်း တန်း
                    row.ApplySummary(item);                                                       // အကျဉ်းချုပ် အချက်အလက် ထည့်သွင်း
                    rows.Add(row);
                }

                return new PagedResult<SalaryPayoutRowViewModel>
                {
                    Items = rows,                                                                 // DataList တွင် ပြမည့် တန်းများ
                    TotalCount = apiResponse.Data.TotalCount                                       // စုစုပေါင်း တန်း အရေအတွက်
                };
            }

            // A failed call or a success without data falls through to the empty result below, so
            // the grid is cleared rather than left showing the previous month.
            ErrorMessage = apiResponse?.Message ?? "ဒေတာ ရယူ၍မရပါ။";
        }
        catch (Exception ex)
        {
            ErrorMessage = "ဒေတာဆွဲယူခြင်း မအောင်မြင်ပါ: " + ex.Message;
        }

        // Any failure returns an empty page with no rows and a total of zero.
        return new PagedResult<SalaryPayoutRowViewModel>();
    }

    [RelayCommand(CanExecute = nameof(CanCalculateAll))]
    private async Task CalculateAllAsync()                                                     // ရွေးထားသော လ အတွက် ဝန်ထမ်းအားလုံး၏ လစာ တွက်ချက်မည်
    {
        ErrorMessage = string.Empty;
        SuccessMessage = string.Empty;

        // တွက်ချက်ခြင်း မပြုမီ အတည်ပြုချက် မေးမည်
        if (!await _dialogService.ConfirmDialogAsync(
                "လစာ အားလုံး တွက်ချက်မည်လား",
                $"{MonthLabel} အတွက် လစာ မထုတ်ပေးရသေးသော ဝန်ထမ်းအားလုံး၏ လစာကို တွက်ချက်ပါမည်။ တွက်ချက်ပြီးသော ဝန်ထမ်းများကိုလည်း နောက်ဆုံး အချက်အလက်ဖြင့် ပြန်တွက်ချက်ပါမည်။ ထုတ်ပေးပြီးသော ဝန်ထမ်းများကိုမူ မပြောင်းလဲပါ။", "တွက်ချက်မည်"))
            return;

        try
        {
            // Set only after the user confirms, so cancelling never disables the button; the
            // attribute on this property re-queries CalculateAllCommand.
            IsCalculatingAll = true;                                                            // တွက်ချက်နေစဉ် ခလုတ် ပိတ်ထားမည်
            var response = new SalaryPayoutMonthRequestModel                                                    // ရွေးထားသော လ အတွက် request
            {
                Year = SelectedYear,
                Month = SelectedMonth
            };

            var apiResponse = await _apiService.SalaryPayoutCalculateAll(response);             // API သို့ လစာ အားလုံး တွက်ချက်ရန် ပို့မည်
            if (apiResponse is { IsSuccess: true, Data: not null })
            {
                var summary = apiResponse.Data;
                var parts = new List<string>();
                if (summary.CalculatedCount > 0) parts.Add($"{summary.CalculatedCount} ဦး တွက်ချက်");     // အသစ် တွက်ချက်ခဲ့သော အရေအတွက်
                if (summary.RecalculatedCount > 0) parts.Add($"{summary.RecalculatedCount} ဦး ပြန်တွက်ချက်"); // ပြန်တွက်ချက်ခဲ့သော အရေအတွက်

                // Nothing calculated and nothing skipped shows the "all paid" text without the
                // already-paid count. Otherwise, e.g. 3 calculated, 2 with no salary and 1 paid,
                // the message lists all three counts.
                SuccessMessage = parts.Count == 0 && summary.NoSalaryCount == 0
                    ? "တွက်ချက်ရန် ကျန်ရှိသော ဝန်ထမ်း မရှိပါ။ (အားလုံး ထုတ်ပေးပြီး)"
                    : (parts.Count > 0 ? "ဝန်ထမ်း " + string.Join("၊ ", parts) + "ပြီးပါပြီ။" : string.Empty)
                      + (summary.NoSalaryCount > 0 ? $"  လစာ မသတ်မှတ်ရသေးသော {summary.NoSalaryCount} ဦးကို ကျော်ခဲ့ပါသည်။" : string.Empty)
                      + (summary.AlreadyPaidCount > 0 ? $"  ထုတ်ပေးပြီးသော {summary.AlreadyPaidCount} ဦးကို မပြောင်းလဲပါ။" : string.Empty);
            }
            else
            {
                ErrorMessage = apiResponse?.Message ?? "လစာ တွက်ချက်ခြင်း မအောင်မြင်ပါ။";
            }

            // The grid reloads after both success and failure, so it shows what the server now
            // holds.
            var calculateError = ErrorMessage;
            await DataGrid.ReloadServerDataAsync();                                             // တွက်ချက်ပြီး ဒေတာ ပြန်ဆွဲယူမည်
            if (calculateError.Length > 0 && ErrorMessage.Length == 0) ErrorMessage = calculateError;
        }
        catch (Exception ex)
        {
            ErrorMessage = "လိုင်းချိတ်ဆက်မှု ချို့ယွင်းချက်: " + ex.Message;
        }
        finally
        {
            // Runs on every path, including exceptions, so the button is always re-enabled.
            IsCalculatingAll = false;                                                           // အောင်မြင် / မအောင်မြင် ဖြစ်စေ ခလုတ် ပြန်ဖွင့်မည်
        }
    }

    private bool CanCalculateAll() => !IsCalculatingAll;                                       // တွက်ချက်နေစဉ် မဟုတ်မှ ခလုတ် ဖွင့်မည်

    [RelayCommand]
    private async Task SelectRowAsync(SalaryPayoutRowViewModel? row)                           // ရွေးထားသော တန်း၏ အသေးစိတ် ဝင်းဒိုး ဖွင့်မည်
    {
        if (row == null)
        {
            return;
        }

        // Details are loaded before the dialog opens, so it never shows an unfilled row.
        await row.EnsureDetailLoadedAsync();                                               // တန်း၏ အသေးစိတ် အချက်အလက် ဆွဲယူမည်

        var dialog = new SalaryPayoutDetailView
        {
            DataContext = row                                                               // ဝင်းဒိုး DataContext ကို တန်းနှင့် ချိတ်ဆက်
        };

        // The dialog is only shown under the classic desktop lifetime; in any other lifetime
        // nothing opens.
        if (Avalonia.Application.Current?.ApplicationLifetime is Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow!);                                   // ပင်မ ဝင်းဒိုးပေါ်တွင် modal အဖြစ် ဖော်ပြမည်
        }
    }
}
