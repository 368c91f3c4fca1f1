/*
 * Loads raw materials in pages for a DataListViewModel grid and opens raw material create and edit
 * dialogs. ServerReloadAsync is the grid's loader, placing page settings on a single reused
 * request and mapping a successful RawMaterialListPaginated response to a PagedResult. The grid
 * reloads on a RefreshRawMaterialsMessage from the weak messenger or on RefreshAsync.
 */
using Admin.App.Apis;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.MasterSetupFeatures.RawMaterialFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using System;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.RawMaterialFeatures;

// Message that asks the raw material list to reload its data
public record RefreshRawMaterialsMessage;

public partial class RawMaterialListViewModel : ViewModelBase, IRecipient<RefreshRawMaterialsMessage>, ITabRefreshable
{
    private readonly ApiService _apiService;

    public DataListViewModel<RawMaterialResponseModel> DataGrid { get; }

    private RawMaterialListRequestModel RawMaterialRequest { get; set; } = new RawMaterialListRequestModel();

    public RawMaterialListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();

        // Weak registration lets the view model be collected without unregistering from the
        // messenger.
        WeakReferenceMessenger.Default.Register<RefreshRawMaterialsMessage>(this);

        DataGrid = new DataListViewModel<RawMaterialResponseModel>(ServerReloadAsync);
    }

    public void Receive(RefreshRawMaterialsMessage message)
    {
        // Discarding the task returns control at once; the reload's result is not observed here.
        _ = DataGrid.ReloadServerDataAsync();
    }

    public Task RefreshAsync() => DataGrid.ReloadServerDataAsync();

    private async Task<PagedResult<RawMaterialResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            // Page settings go onto the shared request; other request fields carry over between
            // reloads.
            RawMaterialRequest.PageSetting = pageSetting;

            var serviceResponse = await _apiService.RawMaterialListPaginated(RawMaterialRequest);

            if (serviceResponse is not null && serviceResponse.IsSuccess && serviceResponse.Data is not null)
            {
                return new PagedResult<RawMaterialResponseModel>
                {
                    Items = serviceResponse.Data.DataList,
                    TotalCount = serviceResponse.Data.TotalCount
                };
            }
        }
        catch (Exception)
        {
        }

        // Reached on a null, failed or data-less response and on any caught exception.
        return new PagedResult<RawMaterialResponseModel>();
    }

    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        var dialog = new RawMaterialCreateView();

        var dialogViewModel = new RawMaterialFormViewModel();
        // GetNextCategoryCode runs on the new form before it is attached, so the window opens with
        // its result already in place.
        await dialogViewModel.GetNextCategoryCode();

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }

    [RelayCommand]
    private async Task OpenEditDialogAsync(RawMaterialResponseModel? clickedRawMaterial)
    {
        if (clickedRawMaterial is null) return;

        var dialog = new RawMaterialEditView();

        var dialogViewModel = new RawMaterialFormViewModel();
        // The record is fetched by Id first, and only then attached to the window.
        await dialogViewModel.LoadRawMaterialDataAsync(clickedRawMaterial.Id);

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // Shown modally under the classic desktop lifetime; the command's task ends when the
            // dialog closes.
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }
}
