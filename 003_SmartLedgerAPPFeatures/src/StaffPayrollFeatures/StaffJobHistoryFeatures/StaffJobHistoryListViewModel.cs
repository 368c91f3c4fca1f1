using Admin.App.Apis;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.Features.StaffPayrollFeatures.StaffFeatures;
using SmartLedgerAPP.ViewModels;
using System;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;

public partial class StaffJobHistoryListViewModel : ViewModelBase, IRecipient<RefreshStaffMessage>, ITabRefreshable
{
    private readonly ApiService _apiService;

    public DataListViewModel<StaffJobHistoryResponseModel> DataGrid { get; }

    /// <summary>
    /// No StaffId is set here, unlike the single-member history.
    /// </summary>
    private StaffJobHistoryListRequestModel HistoryRequest { get; set; } = new StaffJobHistoryListRequestModel();

    public StaffJobHistoryListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();

        // A staff member added or changed elsewhere also changes the job records shown here.
        WeakReferenceMessenger.Default.Register<RefreshStaffMessage>(this);

        DataGrid = new DataListViewModel<StaffJobHistoryResponseModel>(ServerReloadAsync);
    }

    public void Receive(RefreshStaffMessage message)
    {
        // The reload is started without being awaited, because Receive is synchronous.
        _ = DataGrid.ReloadServerDataAsync();
    }

    public Task RefreshAsync() => DataGrid.ReloadServerDataAsync();

    /// <summary>The view calls this each time it is attached.</summary>
    public Task LoadDataAsync() => DataGrid.ReloadServerDataAsync();

    private async Task<PagedResult<StaffJobHistoryResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            HistoryRequest.PageSetting = pageSetting;

            var serviceResponse = await _apiService.StaffJobHistoryListPaginated(HistoryRequest);

            if (serviceResponse is not null && serviceResponse.IsSuccess && serviceResponse.Data is not null)
            {
                return new PagedResult<StaffJobHistoryResponseModel>
                {
                    Items = serviceResponse.Data.DataList,
                    TotalCount = serviceResponse.Data.TotalCount
                };
            }
        }
        catch (Exception)
        {
        }

        // An exception or a failed answer gives an empty page with no message.
        return new PagedResult<StaffJobHistoryResponseModel>();
    }

    /// <summary>
    /// A job record belongs to a staff member, and registering a staff member writes the first
    /// one, so adding here opens the staff registration form.
    /// </summary>
    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        var dialog = new StaffCreateView();

        var dialogViewModel = new StaffFormViewModel();
        // The next staff code is fetched before the DataContext is set, so the read-only code box
        // opens filled.
        await dialogViewModel.GetNextStaffCode();

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }

    /// <summary>Adds a new position/salary change record for the staff member of the clicked row.</summary>
    [RelayCommand]
    private async Task OpenEditDialogAsync(StaffJobHistoryResponseModel? clickedHistory)
    {
        if (clickedHistory is null) return;

        // The clicked record is the starting point; the new record is for the same staff member.
        var dialogViewModel = new AddEmployeeRecordViewModel(clickedHistory);
        var dialog = new AddEmployeeRecordDialog { DataContext = dialogViewModel };

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // The dialog's result is not used here; Saved decides whether to reload.
            await dialog.ShowDialog<bool>(desktop.MainWindow);
        }

        // A saved record also sends RefreshStaffMessage, and Receive in this class picks that up
        // as well.
        if (dialogViewModel.Saved)
        {
            await DataGrid.ReloadServerDataAsync();
        }
    }
}
