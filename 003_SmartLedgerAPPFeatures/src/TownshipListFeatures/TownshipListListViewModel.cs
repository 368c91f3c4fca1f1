/*
 * Backs the township list tab with a paged data grid whose pages come from the API service, plus
 * commands that open the create and edit dialogs. The grid calls ServerReloadAsync with its page
 * settings, and that method maps the paged API response into a PagedResult. A failed call or an
 * exception gives an empty result. Reloads start either from a RefreshTownshipListMessage on the
 * default weak-reference messenger or from RefreshAsync called by the tab host.
 */
using System;
using System.Collections.Generic;
using Admin.App.Apis;
using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Features.MasterSetupFeatures.TownshipListFeatures;
using Shared;
using Shared.Models;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;

namespace SmartLedgerAPP.Features.TownshipListFeatures;

/// <summary>
/// Message sent to trigger TownshipList list refresh
/// </summary>
public record RefreshTownshipListMessage;

public partial class TownshipListListViewModel : ViewModelBase, IRecipient<RefreshTownshipListMessage>, ITabRefreshable
{
    private readonly ApiService _apiService;
    public DataListViewModel<TownshipListResponseModel> DataGrid { get; }

    /// <summary>
    /// One request object is reused for every load, and only PageSetting is overwritten on each
    /// call.
    /// </summary>
    TownshipListListRequestModel TownshipListRequest { get; set; } = new TownshipListListRequestModel();

    public TownshipListListViewModel()
    {
        // Resolved from the application's service provider, so App.Current.Services must already
        // be built when this view model is constructed.
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        
        // Register for refresh messages
        WeakReferenceMessenger.Default.Register<RefreshTownshipListMessage>(this);

        // The grid receives ServerReloadAsync as its page loader and calls it whenever it reloads.
        DataGrid = new DataListViewModel<TownshipListResponseModel>(ServerReloadAsync);
    }

    /// <summary>
    /// The reload task is discarded, so any error it raises is not observed here.
    /// </summary>
    public void Receive(RefreshTownshipListMessage message)
    {
        // Trigger DataGrid to reload
        _ = DataGrid.ReloadServerDataAsync();
    }

    public Task RefreshAsync()
    {
        return DataGrid.ReloadServerDataAsync();
    }

    private async Task<PagedResult<TownshipListResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            TownshipListRequest.PageSetting = pageSetting;
            Result<PagingResponse<TownshipListResponseModel>> result = await _apiService.TownshipListListPaginated(TownshipListRequest);
            // A null result, an unsuccessful result or missing Data falls through to the empty
            // return. A null DataList with a nonzero TotalCount still keeps that count.
            if (result != null && result.IsSuccess && result.Data != null)
            {
                return new PagedResult<TownshipListResponseModel>
                {
                    Items = result.Data.DataList ?? new List<TownshipListResponseModel>(),
                    TotalCount = result.Data.TotalCount
                };
            }
        }
        catch (Exception)
        {
        }
        // Reached on any failure or exception, which leaves the grid with a default, empty page.
        return new PagedResult<TownshipListResponseModel>();
    }

    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        var dialog = new TownshipListCreateView();
        var dialogViewModel = new TownshipListFormViewModel();
        
        // Wait for next system key to be ready BEFORE showing the dialog
        await dialogViewModel.GetNextVillageCodeAsync();
        
        dialog.DataContext = dialogViewModel;

        // The dialog opens only under a classic desktop lifetime; otherwise the prepared view
        // model is dropped without showing anything.
        if (Avalonia.Application.Current?.ApplicationLifetime is Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }

    [RelayCommand]
    private async Task OpenEditDialogAsync(TownshipListResponseModel? clickedItem)
    {
        // Use clicked item from parameter
        if (clickedItem == null)
            return;
        var dialog = new TownshipListEditView();
        // The edit view shares the form view model type, which is loaded by the clicked item's Id
        // before it is bound.
        var dialogViewModel = new TownshipListFormViewModel();

        // Load data from the correct source
        await dialogViewModel.LoadTownshipListDataAsync(clickedItem.Id);
        
        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }
}
