/*
 * Runs a supplier list screen: a paged grid whose rows come from the API service, plus modal
 * dialogs for adding and editing a supplier. The grid calls ServerReloadAsync with its current
 * page settings, which are stored on one shared request object before the paginated API call is
 * made. A reload can be started by a RefreshSuppliersMessage on the default weak-reference
 * messenger or by awaiting RefreshAsync.
 */
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.Input;
using Domain.Features.MasterSetupFeatures.SupplierFeatures;
using Shared.Models;
using Admin.App.Apis;
using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Shared;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.SupplierFeatures;

// Message that asks the supplier list to reload its data
public record RefreshSuppliersMessage;

public partial class SupplierListViewModel : ViewModelBase, IRecipient<RefreshSuppliersMessage>, ITabRefreshable
{
    private readonly ApiService _apiService;

    // The grid ViewModel
    public DataListViewModel<SupplierResponseModel> DataGrid { get; }

    // Holds the filter/sort state from the grid
    private SupplierListRequestModel SupplierRequest { get; set; } = new SupplierListRequestModel();

    public SupplierListViewModel()
    {
        // Resolved from the application's service container; GetRequiredService throws if
        // ApiService is not registered.
        _apiService = App.Current.Services.GetRequiredService<ApiService>();

        // Register this ViewModel for messages
        WeakReferenceMessenger.Default.Register<RefreshSuppliersMessage>(this);

        // Pass our data-fetching method to the grid
        DataGrid = new DataListViewModel<SupplierResponseModel>(ServerReloadAsync);
    }

    // --- Handles the refresh message ---
    public void Receive(RefreshSuppliersMessage message)
    {
        // Fire-and-forget the refresh
        DataGrid.ReloadServerDataAsync();
    }

    public Task RefreshAsync()
    {
        // Returns the grid's reload task so tab code can await it, unlike the message handler,
        // which discards it.
        return DataGrid.ReloadServerDataAsync();
    }


    // --- This is the main data-fetching method ---
    private async Task<PagedResult<SupplierResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            // Only the page setting is replaced on each call, so any other state kept on the
            // shared request object carries over between reloads.
            SupplierRequest.PageSetting = pageSetting;

            // Call the API service
            var serviceResponse = await _apiService.SupplierListPaginated(SupplierRequest);
            
            // A null response, an unsuccessful response and missing data all fall through to the
            // empty result, as does any exception caught below.
            if (serviceResponse is not null && serviceResponse.IsSuccess && serviceResponse.Data is not null)
            {
                return new PagedResult<SupplierResponseModel>
                {
                    Items = serviceResponse.Data.DataList, // Map DataList to Items
                    TotalCount = serviceResponse.Data.TotalCount
                };
            }
        }
        catch (Exception)
        {
        }
        
        // A default-constructed result is what the grid gets whenever the fetch fails.
        return new PagedResult<SupplierResponseModel>(); // Return empty on failure
    }

    // --- Command to Open "Add" Dialog ---
    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        var dialog = new SupplierCreateView();
        
        var dialogViewModel = new SupplierFormViewModel();
        // Initialization is awaited before the DataContext is set, so the view binds to an already
        // prepared ViewModel.
        await dialogViewModel.InitializeForCreateAsync();
        
        dialog.DataContext = dialogViewModel;
        
        // Outside a classic desktop lifetime the dialog is built but never shown.
        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }

    // --- Command to Open "Edit" Dialog ---
    [RelayCommand]
    private async Task OpenEditDialogAsync(SupplierResponseModel clickedSupplier)
    {
        if (clickedSupplier is null) return;

        var dialog = new SupplierEditView();
        
        var dialogViewModel = new SupplierFormViewModel();
        
        // Only the row's Id is passed, so the form loads the supplier itself rather than reusing
        // the grid's row object.
        await dialogViewModel.LoadSupplierDataAsync(clickedSupplier.Id);
        

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }
}
