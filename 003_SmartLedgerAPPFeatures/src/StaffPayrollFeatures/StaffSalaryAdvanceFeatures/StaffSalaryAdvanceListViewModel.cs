using Admin.App.Apis;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.StaffPayrollFeatures.StaffSalaryAdvanceFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using System;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.StaffSalaryAdvanceFeatures;

// Message that asks the salary-advance list to reload its data
public record RefreshStaffSalaryAdvancesMessage;

/// <summary>Staff with their salary-advance totals; one row per staff member.</summary>
public partial class StaffSalaryAdvanceListViewModel : ViewModelBase, IRecipient<RefreshStaffSalaryAdvancesMessage>, ITabRefreshable
{
    private readonly ApiService _apiService;

    public DataListViewModel<StaffSalaryAdvanceSummaryResponseModel> DataGrid { get; }

    private StaffSalaryAdvanceListRequestModel AdvanceRequest { get; set; } = new StaffSalaryAdvanceListRequestModel();

    public StaffSalaryAdvanceListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();

        WeakReferenceMessenger.Default.Register<RefreshStaffSalaryAdvancesMessage>(this);

        DataGrid = new DataListViewModel<StaffSalaryAdvanceSummaryResponseModel>(ServerReloadAsync);
    }

    public void Receive(RefreshStaffSalaryAdvancesMessage message)
    {
        _ = DataGrid.ReloadServerDataAsync();
    }

    public Task RefreshAsync() => DataGrid.ReloadServerDataAsync();

    /// <summary>The view calls this each time it is attached.</summary>
    public Task LoadDataAsync() => DataGrid.ReloadServerDataAsync();

    private async Task<PagedResult<StaffSalaryAdvanceSummaryResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            AdvanceRequest.PageSetting = pageSetting;

            var serviceResponse = await _apiService.StaffSalaryAdvanceListPaginated(AdvanceRequest);

            if (serviceResponse is not null && serviceResponse.IsSuccess && serviceResponse.Data is not null)
            {
                return new PagedResult<StaffSalaryAdvanceSummaryResponseModel>
                {
                    Items = serviceResponse.Data.DataList,
                    TotalCount = serviceResponse.Data.TotalCount
                };
            }
        }
        catch (Exception)
        {
        }

        return new PagedResult<StaffSalaryAdvanceSummaryResponseModel>();
    }

    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        var dialog = new StaffSalaryAdvanceCreateView { DataContext = new StaffSalaryAdvanceFormViewModel() };

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }

    /// <summary>
    /// A row is a staff member, so it opens the advance form on that member: the member's advances
    /// with their totals, where one is chosen to change its repayment or deleted, or a new one added.
    /// </summary>
    [RelayCommand]
    private async Task OpenEditDialogAsync(StaffSalaryAdvanceSummaryResponseModel? clickedStaff)
    {
        if (clickedStaff is null) return;

        var dialogViewModel = new StaffSalaryAdvanceFormViewModel();
        await dialogViewModel.InitializeForStaffAsync(clickedStaff.StaffId);

        var dialog = new StaffSalaryAdvanceCreateView { DataContext = dialogViewModel };

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }
}
