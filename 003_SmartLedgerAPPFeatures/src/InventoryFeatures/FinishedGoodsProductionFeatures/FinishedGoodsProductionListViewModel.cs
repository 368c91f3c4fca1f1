/*
 * Drives a server-paged list of finished goods productions. DataListViewModel calls
 * ServerReloadAsync with page settings, and the result fills the grid. A reload happens when a
 * refresh message arrives, when the tab asks for a refresh, or when the add or edit dialog closes
 * with true.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using Avalonia.Threading;
using Admin.App.Apis;
using Domain.Features.InventoryFeatures.FinishedGoodsProductionFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using System;
using System.Threading.Tasks;
using Avalonia.Controls.ApplicationLifetimes;

namespace SmartLedgerAPP.Features.InventoryFeatures.FinishedGoodsProductionFeatures;

/// <summary>
/// An empty message type that only signals "reload the list"; any sender can broadcast it.
/// </summary>
public record RefreshFinishedGoodsProductionsMessage;

public partial class FinishedGoodsProductionListViewModel : ViewModelBase, IRecipient<RefreshFinishedGoodsProductionsMessage>, ITabRefreshable
{
    private readonly ApiService _apiService;

    public DataListViewModel<FinishedGoodsProductionResponseModel> DataGrid { get; }
    /// <summary>
    /// This request is kept across reloads, and each call only replaces its PageSetting.
    /// </summary>
    private FinishedGoodsProductionListRequestModel Request { get; set; } = new();

    public FinishedGoodsProductionListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        // The weak messenger holds no strong reference, so registering here does not keep this
        // view model alive.
        WeakReferenceMessenger.Default.Register<RefreshFinishedGoodsProductionsMessage>(this);
        // The grid gets the fetch callback instead of data, so every page or reload request goes
        // through ServerReloadAsync.
        DataGrid = new DataListViewModel<FinishedGoodsProductionResponseModel>(ServerReloadAsync);
    }

    public void Receive(RefreshFinishedGoodsProductionsMessage message)
    {
        // Post moves the reload onto the UI thread, because the message may come from any thread,
        // and it returns without waiting for the reload.
        Dispatcher.UIThread.Post(async () => await DataGrid.ReloadServerDataAsync());
    }

    public Task RefreshAsync() => DataGrid.ReloadServerDataAsync();

    private async Task<PagedResult<FinishedGoodsProductionResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            // The page settings are written into the shared Request before the call, so the API
            // gets the page the grid asked for.
            Request.PageSetting = pageSetting;
            var response = await _apiService.FinishedGoodsProductionListPaginated(Request);
            // The data is used only when the call reports success and its Data is not null.
            if (response is { IsSuccess: true, Data: not null })
            {
                return new PagedResult<FinishedGoodsProductionResponseModel>
                {
                    Items = response.Data.DataList,
                    TotalCount = response.Data.TotalCount
                };
            }
        }
        catch (Exception)
        {
        }

        // An unsuccessful response, a null Data or any exception all end here, so the grid gets an
        // empty page and no error.
        return new PagedResult<FinishedGoodsProductionResponseModel>();
    }

    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        var dialog = new FinishedGoodsProductionDialogView();
        var dialogViewModel = new FinishedGoodsProductionDialogViewModel();
        // The dialog view model is prepared before it is bound, so the view opens with its data
        // already loaded.
        await dialogViewModel.InitializeForCreateAsync();
        dialog.DataContext = dialogViewModel;

        // If the app is not running with a classic desktop lifetime, or has no main window, the
        // dialog is never shown and nothing reloads.
        var mainWindow = (App.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        if (mainWindow != null)
        {
            // The dialog is modal to the main window, and only a true close result triggers a
            // reload.
            var result = await dialog.ShowDialog<bool>(mainWindow);
            if (result)
            {
                await Dispatcher.UIThread.InvokeAsync(async () => await DataGrid.ReloadServerDataAsync());
            }
        }
    }

    [RelayCommand]
    private async Task OpenEditDialogAsync(FinishedGoodsProductionResponseModel? selectedItem)
    {
        // A null selection, for example when the command runs with no row chosen, does nothing.
        if (selectedItem == null) return;

        var dialog = new FinishedGoodsProductionDialogView();
        var dialogViewModel = new FinishedGoodsProductionDialogViewModel();
        // The edit dialog fetches the record by its Id instead of reusing the row object from the
        // grid.
        await dialogViewModel.InitializeForEditAsync(selectedItem.Id);
        dialog.DataContext = dialogViewModel;

        var mainWindow = (App.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        if (mainWindow != null)
        {
            var result = await dialog.ShowDialog<bool>(mainWindow);
            if (result)
            {
                await Dispatcher.UIThread.InvokeAsync(async () => await DataGrid.ReloadServerDataAsync());
            }
        }
    }
}
