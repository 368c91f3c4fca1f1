/*
 * Shows raw-material purchases in a paged grid whose pages come from the API, and opens create,
 * edit and receipt dialogs. The grid calls ServerReloadAsync for each page setting, which is
 * stored on one reused request model before the API call. A RefreshRmPurchasesMessage from the
 * default weak-reference messenger, or a tab refresh through RefreshAsync, makes the grid reload
 * from the server. Each dialog command builds a new form view model, awaits its setup, then binds
 * it and shows the view modally.
 */
using Admin.App.Apis;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.InventoryFeatures.RmPurchaseFeatures;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP.Features.InventoryFeatures.RmPurchaseReceiptFeatures;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using Shared;
using Shared.Models;

namespace SmartLedgerAPP.Features.InventoryFeatures.RmPurchaseFeatures;

/// <summary>
/// Message to request refresh of Raw Material Purchase list from other ViewModels.
/// </summary>
public record RefreshRmPurchasesMessage;

public partial class RmPurchaseListViewModel : ViewModelBase,
    IRecipient<RefreshRmPurchasesMessage>, ITabRefreshable
{
    private readonly ApiService _apiService;

    public DataListViewModel<RmPurchaseResponseModel> DataGrid { get; }

    // Request model for API filtering
    private RmPurchaseListRequestModel PurchaseRequest { get; set; } = new();

    public RmPurchaseListViewModel()
    {
        // Resolved from the application's service container; this throws if ApiService is not
        // registered.
        _apiService = App.Current.Services.GetRequiredService<ApiService>();

        // Register to receive refresh messages
        WeakReferenceMessenger.Default.Register<RefreshRmPurchasesMessage>(this);

        // Initialize DataGrid with server-side data loading delegate
        DataGrid = new DataListViewModel<RmPurchaseResponseModel>(ServerReloadAsync);
    }

    /// <summary>
    /// The reload task is discarded, so this handler returns before the grid finishes reloading.
    /// </summary>
    public void Receive(RefreshRmPurchasesMessage message)
    {
        // Reload grid when notification is received
        _ = DataGrid.ReloadServerDataAsync();
    }

    public Task RefreshAsync()
        => DataGrid.ReloadServerDataAsync();

    private async Task<PagedResult<RmPurchaseResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            // The same request object is reused on every call, so any filter values already on it
            // are kept and only the page setting changes.
            PurchaseRequest.PageSetting = pageSetting;
            var response = await _apiService.RmPurchaseListPaginated(PurchaseRequest);

            // A null response, a failed call or a missing payload all fall through to the empty
            // result below.
            if (response is not null && response.IsSuccess && response.Data is not null)
            {
                return new PagedResult<RmPurchaseResponseModel>
                {
                    Items = response.Data.DataList,
                    TotalCount = response.Data.TotalCount
                };
            }
        }
        catch (Exception)
        {
            // API call failed - return empty list
        }

        // Thrown API exceptions also end here, so the grid shows a new, empty PagedResult instead
        // of an error.
        return new PagedResult<RmPurchaseResponseModel>();
    }


    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        var dialog = new RmPurchaseCreateView();
        var dialogViewModel = new RmPurchaseFormViewModel();

        // Initialize for Create mode
        await dialogViewModel.InitializeForCreateAsync();

        dialog.DataContext = dialogViewModel;

        // Outside a classic desktop lifetime, the view model is still initialized but no dialog is
        // shown.
        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktopLifetime)
        {
            await dialog.ShowDialog(desktopLifetime.MainWindow!);
        }
    }

    [RelayCommand]
    private async Task OpenEditDialogAsync(RmPurchaseResponseModel? clickedPurchase)
    {
        // A null row means there is nothing to edit, so no dialog is built.
        if (clickedPurchase is null)
        {
            return;
        }

        var dialog = new RmPurchaseEditView();
        var dialogViewModel = new RmPurchaseFormViewModel();

        // Initialize for Edit mode
        await dialogViewModel.InitializeForEditAsync(clickedPurchase.Id);

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktopLifetime)
        {
            await dialog.ShowDialog(desktopLifetime.MainWindow!);
        }
    }

    [RelayCommand]
    private async Task OpenReceiptDialogAsync(RmPurchaseResponseModel? clickedPurchase)
    {
        if (clickedPurchase is null)
        {
            return;
        }

        var dialog = new RmPurchaseReceiptView();
        var dialogViewModel = new RmPurchaseReceiptFormViewModel();

        // Initialize with purchase delivery data
        await dialogViewModel.InitializeAsync(clickedPurchase.Id);

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktopLifetime)
        {
            await dialog.ShowDialog(desktopLifetime.MainWindow!);
        }
    }
}
