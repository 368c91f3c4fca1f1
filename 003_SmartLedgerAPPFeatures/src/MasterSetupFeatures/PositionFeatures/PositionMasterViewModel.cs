/*
 * Feeds a paged position grid from the API and opens position create and edit dialogs.
 * ServerReloadAsync is handed to the grid as its loader, writing the grid's page settings into one
 * reused request before calling PositionListPaginated. A RefreshPositionsMessage received on the
 * weak messenger, or a RefreshAsync call, reloads the grid.
 */
using Admin.App.Apis;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.MasterSetupFeatures.PositionFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using System;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.PositionFeatures;

public partial class PositionMasterViewModel : ViewModelBase, IRecipient<RefreshPositionsMessage>, ITabRefreshable
{
    private readonly ApiService _apiService;

    public DataListViewModel<PositionResponseModel> DataGrid { get; }

    private PositionListRequestModel PositionRequest { get; set; } = new PositionListRequestModel();

    public PositionMasterViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();

        // Weak registration: the messenger holds no strong reference, so this view model can be
        // collected without unregistering.
        WeakReferenceMessenger.Default.Register<RefreshPositionsMessage>(this);

        DataGrid = new DataListViewModel<PositionResponseModel>(ServerReloadAsync);
    }

    public void Receive(RefreshPositionsMessage message)
    {
        _ = DataGrid.ReloadServerDataAsync();
    }

    public Task RefreshAsync() => DataGrid.ReloadServerDataAsync();

    private async Task<PagedResult<PositionResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            // Later reloads overwrite only PageSetting; other fields of the request keep their
            // values.
            PositionRequest.PageSetting = pageSetting;

            var serviceResponse = await _apiService.PositionListPaginated(PositionRequest);

            if (serviceResponse is not null && serviceResponse.IsSuccess && serviceResponse.Data is not null)
            {
                return new PagedResult<PositionResponseModel>
                {
                    Items = serviceResponse.Data.DataList,
                    TotalCount = serviceResponse.Data.TotalCount
                };
            }
        }
        catch (Exception)
        {
        }

        // Default result for a null or failed response, missing Data, or a caught exception.
        return new PagedResult<PositionResponseModel>();
    }

    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        var dialog = new PositionCreateView();

        var dialogViewModel = new PositionFormViewModel();

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // The await lasts until the dialog closes; without a classic desktop lifetime no
            // window is shown.
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }

    [RelayCommand]
    private async Task OpenEditDialogAsync(PositionResponseModel? clickedPosition)
    {
        // A null row ends the command before any window or form is created.
        if (clickedPosition is null) return;

        var dialog = new PositionEditView();

        var dialogViewModel = new PositionFormViewModel();
        // Data is loaded before DataContext is set, and that assignment is what lets
        // PositionEditView attach its CloseAction.
        await dialogViewModel.LoadPositionDataAsync(clickedPosition.Id);

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }
}
