/*
 * Shows a searchable, paged list of staff salary summaries and opens the dialogs that view or add
 * salary records. The grid calls ServerReloadAsync, which fetches every summary matching the
 * search keyword from the API and then pages that list in memory. Both dialog commands clear the
 * messages first and show a modal window over the main desktop window. Failures set ErrorMessage
 * instead of throwing.
 */
using Admin.App.Apis;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.SalaryManagementFeatures;

public partial class SalaryManagementListViewModel : ViewModelBase, ITabRefreshable
{
    private readonly ApiService _apiService;

    public DataListViewModel<StaffJobHistoryStaffSummaryResponseModel> DataGrid { get; }

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    [ObservableProperty]
    private string _successMessage = string.Empty;

    public SalaryManagementListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        // The grid holds the paging and search settings and passes them to ServerReloadAsync on
        // every reload.
        DataGrid = new DataListViewModel<StaffJobHistoryStaffSummaryResponseModel>(ServerReloadAsync);
    }

    public Task RefreshAsync()
    {
        // Tab refresh goes through the same grid reload path as the dialogs.
        return DataGrid.ReloadServerDataAsync();
    }

    private async Task<PagedResult<StaffJobHistoryStaffSummaryResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            // Only the search keyword is sent to the API, so paging has to happen locally on the
            // full list it returns.
            var result = await _apiService.StaffJobHistoryGetStaffSummaries(
                new StaffJobHistoryStaffSummaryListRequestModel
                {
                    SearchKeyword = pageSetting.SearchValue
                });

            if (result != null && result.IsSuccess && result.Data != null)
            {
                var list = result.Data;
                // Bad paging values fall back to 10 per page and page 1. For example, PageSize 10
                // and PageNo 3 give a skip of 20, so items 21 to 30 are returned while TotalCount
                // still counts the whole list.
                var pageSize = pageSetting.PageSize <= 0 ? 10 : pageSetting.PageSize;
                var pageNo = pageSetting.PageNo <= 0 ? 1 : pageSetting.PageNo;
                var skip = (pageNo - 1) * pageSize;

                return new PagedResult<StaffJobHistoryStaffSummaryResponseModel>
                {
                    Items = list.Skip(skip).Take(pageSize).ToList(),
                    TotalCount = list.Count
                };
            }

            // A fixed fallback message is used when there is no result or the result has no
            // message.
            ErrorMessage = result?.Message ?? "လစာ စာရင်း ရယူခြင်း မအောင်မြင်ပါ။";
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }

        // Any failure returns an empty page with a total of zero.
        return new PagedResult<StaffJobHistoryStaffSummaryResponseModel>
        {
            Items = new List<StaffJobHistoryStaffSummaryResponseModel>(),
            TotalCount = 0
        };
    }

    [RelayCommand]
    private async Task OpenSalaryDetailAsync(StaffJobHistoryStaffSummaryResponseModel staff)
    {
        if (staff == null)
        {
            return;
        }

        ErrorMessage = string.Empty;
        SuccessMessage = string.Empty;

        var dialogViewModel = new SalaryDetailDialogViewModel(staff);
        // The dialog's data is loaded before the window is created.
        await dialogViewModel.LoadAsync();
        var dialog = new SalaryDetailDialogView { DataContext = dialogViewModel };

        // Without a classic desktop lifetime and a main window, no dialog is shown, but Saved is
        // still checked.
        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop
            && desktop.MainWindow != null)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }

        if (dialogViewModel.Saved)
        {
            SuccessMessage = "လစာ ပြင်ဆင်ပြီးပါပြီ။";
            await DataGrid.ReloadServerDataAsync();
        }
    }

    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        ErrorMessage = string.Empty;
        SuccessMessage = string.Empty;

        var dialog = new SalaryManagementFormView();
        var dialogViewModel = new SalaryManagementFormViewModel();
        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop
            && desktop.MainWindow != null)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }

        if (dialogViewModel.Saved)
        {
            SuccessMessage = "စာရင်းသွင်းပြီးပါပြီ။";
        }

        // The grid reloads whether or not the add dialog saved, unlike the detail dialog.
        await DataGrid.ReloadServerDataAsync();
    }
}
