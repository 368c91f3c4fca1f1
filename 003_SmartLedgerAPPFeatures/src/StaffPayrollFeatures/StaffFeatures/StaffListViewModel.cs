/*
 * Paged staff grid with add, edit and history dialogs. ServerReloadAsync puts the grid's page
 * settings on one reused request object and calls the paginated staff API; a failure or exception
 * yields an empty page. Reloads come from the tab refresh, from the view being attached, and from
 * any RefreshStaffMessage sent through the default weak messenger, as the job-history form does
 * after a save. Each dialog gets a view model that is filled before it is shown.
 */
using Admin.App.Apis;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.StaffPayrollFeatures.StaffFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;
using SmartLedgerAPP.ViewModels;
using System;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.StaffFeatures;

// Message that asks the staff list to reload its data
public record RefreshStaffMessage;

public partial class StaffListViewModel : ViewModelBase, IRecipient<RefreshStaffMessage>, ITabRefreshable
{
    private readonly ApiService _apiService;

    public DataListViewModel<StaffResponseModel> DataGrid { get; }

    /// <summary>
    /// The same object is reused for every request. Only PageSetting is replaced per call, so any
    /// other field keeps its value between reloads.
    /// </summary>
    private StaffListRequestModel StaffRequest { get; set; } = new StaffListRequestModel();

    public StaffListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();

        // The messenger holds this view model only weakly, so no unregister is needed for it to be
        // collected.
        WeakReferenceMessenger.Default.Register<RefreshStaffMessage>(this);

        DataGrid = new DataListViewModel<StaffResponseModel>(ServerReloadAsync);
    }

    public void Receive(RefreshStaffMessage message)
    {
        // Receive cannot be awaited, so the reload is started and its task discarded.
        _ = DataGrid.ReloadServerDataAsync();
    }

    public Task RefreshAsync() => DataGrid.ReloadServerDataAsync();

    /// <summary>The view calls this each time it is attached.</summary>
    public Task LoadDataAsync() => DataGrid.ReloadServerDataAsync();

    private async Task<PagedResult<StaffResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            StaffRequest.PageSetting = pageSetting;

            var serviceResponse = await _apiService.StaffListPaginated(StaffRequest);

            // A null response, a failure flag or missing data all fall through to the empty page
            // below, the same as a caught exception.
            if (serviceResponse is not null && serviceResponse.IsSuccess && serviceResponse.Data is not null)
            {
                return new PagedResult<StaffResponseModel>
                {
                    Items = serviceResponse.Data.DataList,
                    TotalCount = serviceResponse.Data.TotalCount
                };
            }
        }
        catch (Exception)
        {
        }

        return new PagedResult<StaffResponseModel>();
    }

    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        var dialog = new StaffCreateView();

        var dialogViewModel = new StaffFormViewModel();
        // The next staff code is fetched before the dialog gets its DataContext, so the read-only
        // code box opens already filled.
        await dialogViewModel.GetNextStaffCode();

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }

    [RelayCommand]
    private async Task OpenEditDialogAsync(StaffResponseModel? clickedStaff)
    {
        if (clickedStaff is null) return;

        var dialog = new StaffEditView();

        var dialogViewModel = new StaffFormViewModel();
        // As with the add dialog, the form is loaded by staff Id before the view binds to it, so
        // it opens filled.
        await dialogViewModel.LoadStaffDataAsync(clickedStaff.Id);

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }

    /// <summary>Opens the position and salary history of one staff member.</summary>
    [RelayCommand]
    private async Task OpenDetailHistoryAsync(StaffResponseModel? staff)
    {
        if (staff is null) return;

        // The header values come from the clicked row rather than a fresh fetch; only the records
        // themselves are loaded by staff Id.
        var dialogViewModel = new EmployeeDetailHistoryViewModel(staff.Id, staff.StaffCode, staff.Name, staff.Position);
        var dialog = new EmployeeDetailHistoryWindow { DataContext = dialogViewModel };

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }
}
