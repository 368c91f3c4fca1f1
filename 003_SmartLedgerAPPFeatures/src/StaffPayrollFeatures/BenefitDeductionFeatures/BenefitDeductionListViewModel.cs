/*
 * Lists staff with their open benefit and deduction totals in a paged grid and offers two row
 * actions. For each page the grid calls ServerReloadAsync, which fetches every summary matching
 * the search keyword in one API call and cuts the page out locally. Closing the workspace dialog,
 * or a settle the user has confirmed, is followed by a grid reload, so the totals reflect the
 * server after either action. Each call first clears ErrorMessage and puts any failure text into
 * it.
 */
using Admin.App.Apis;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.BenefitDeductionFeatures;

/// <summary>
/// Staff with their open benefit and deduction totals. A row opens the member's workspace, or
/// settles the member's open lines that no payroll has taken.
/// </summary>
public partial class BenefitDeductionListViewModel : ViewModelBase, ITabRefreshable
{
    private readonly ApiService _apiService;
    private readonly IDialogService _dialogService;

    /// <summary>
    /// Drives the grid through ServerReloadAsync, which receives the grid's page number, page size
    /// and search value.
    /// </summary>
    public DataListViewModel<StaffBenefitDeductionStaffSummaryResponseModel> DataGrid { get; }

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    public BenefitDeductionListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _dialogService = App.Current.Services.GetRequiredService<IDialogService>();
        DataGrid = new DataListViewModel<StaffBenefitDeductionStaffSummaryResponseModel>(ServerReloadAsync);
    }

    /// <summary>
    /// Lets the tab host reload this grid through ITabRefreshable.
    /// </summary>
    public Task RefreshAsync() => DataGrid.ReloadServerDataAsync();

    private async Task<PagedResult<StaffBenefitDeductionStaffSummaryResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            ErrorMessage = string.Empty;
            // The server answers every match of the keyword; the page is cut here.
            var result = await _apiService.StaffBenefitDeductionGetStaffSummaries(
                new StaffBenefitDeductionStaffSummaryListRequestModel { SearchKeyword = pageSetting.SearchValue });

            if (result is { IsSuccess: true, Data: not null })
            {
                // A page size or number of zero or below falls back to page 1 of 10 rows, so Skip
                // never gets a negative count. Example: with 25 matches, page 3 of size 10 skips
                // 20 and takes the last 5, while TotalCount still reports all 25.
                var pageSize = pageSetting.PageSize <= 0 ? 10 : pageSetting.PageSize;
                var pageNo = pageSetting.PageNo <= 0 ? 1 : pageSetting.PageNo;
                return new PagedResult<StaffBenefitDeductionStaffSummaryResponseModel>
                {
                    Items = result.Data.Skip((pageNo - 1) * pageSize).Take(pageSize).ToList(),
                    TotalCount = result.Data.Count
                };
            }

            // A null, failed or data-less answer uses the server message when there is one and the
            // fixed fallback text otherwise, then falls through to return an empty page.
            ErrorMessage = result?.Message ?? "စာရင်း ရယူခြင်း မအောင်မြင်ပါ။";
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }

        return new PagedResult<StaffBenefitDeductionStaffSummaryResponseModel>();
    }

    [RelayCommand]
    private async Task OpenWorkspaceAsync(StaffBenefitDeductionStaffSummaryResponseModel? staff)
    {
        if (staff is null) return;

        // The workspace gets its own view model built from the clicked summary row.
        var dialog = new BenefitDeductionWorkspaceView { DataContext = new BenefitDeductionWorkspaceViewModel(staff) };
        // Without a classic desktop lifetime no dialog opens, but the grid still reloads below.
        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow!);
        }

        // Lines added in the workspace change the totals shown here.
        await DataGrid.ReloadServerDataAsync();
    }

    [RelayCommand]
    private async Task SettleStaffAsync(StaffBenefitDeductionStaffSummaryResponseModel? staff)
    {
        if (staff is null) return;

        // Nothing is sent unless the user confirms; declining returns before the reload as well.
        if (!await _dialogService.ConfirmDialogAsync(
                "ရှင်းလင်းမည်လား",
                $"{staff.StaffName} ၏ မရှင်းရသေးသော အကျိုးခံစားခွင့်နှင့် ဖြတ်တောက်ခြင်း အားလုံးကို ရှင်းလင်းပါမည်။",
                "ရှင်းလင်းမည်"))
            return;

        try
        {
            ErrorMessage = string.Empty;
            var result = await _apiService.StaffBenefitDeductionSettleStaff(
                new StaffBenefitDeductionSettleRequestModel { StaffId = staff.StaffId });
            // A null response also counts as failure; on every path after confirmation the grid
            // reloads, so the row shows what the server now holds.
            if (result is not { IsSuccess: true })
            {
                ErrorMessage = result?.Message ?? "ရှင်းလင်း၍ မရပါ။";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = "လိုင်းချိတ်ဆက်မှု ချို့ယွင်းချက်: " + ex.Message;
        }

        await DataGrid.ReloadServerDataAsync();
    }
}
