/*
 * Provides the product unit grid with pages fetched from the API and opens the unit create and
 * edit dialogs. ServerReloadAsync is handed to the grid as its loader; it writes the page settings
 * into one shared request and maps a successful response to items plus a total count. A
 * RefreshProductUnitsMessage on the weak messenger, or RefreshAsync, reloads the grid.
 */
using Admin.App.Apis;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.MasterSetupFeatures.ProductUnitFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using System;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.ProductUnitFeatures;

// Message that asks the product unit list to reload its data
public record RefreshProductUnitsMessage;

public partial class ProductUnitListViewModel : ViewModelBase, IRecipient<RefreshProductUnitsMessage>, ITabRefreshable
{
    private readonly ApiService _apiService;

    public DataListViewModel<ProductUnitResponseModel> DataGrid { get; }

    private ProductUnitListRequestModel ProductUnitRequest { get; set; } = new ProductUnitListRequestModel();

    public ProductUnitListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();

        // The weak messenger does not root this view model; any RefreshProductUnitsMessage sent on
        // the default instance reloads the grid.
        WeakReferenceMessenger.Default.Register<RefreshProductUnitsMessage>(this);

        DataGrid = new DataListViewModel<ProductUnitResponseModel>(ServerReloadAsync);
    }

    public void Receive(RefreshProductUnitsMessage message)
    {
        _ = DataGrid.ReloadServerDataAsync();
    }

    /// <summary>
    /// Returns the grid's reload task so a caller can await it, whereas Receive discards it.
    /// </summary>
    public Task RefreshAsync() => DataGrid.ReloadServerDataAsync();

    private async Task<PagedResult<ProductUnitResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            ProductUnitRequest.PageSetting = pageSetting;

            var serviceResponse = await _apiService.ProductUnitListPaginated(ProductUnitRequest);

            // The grid is filled only when the response exists, reports success and carries Data;
            // otherwise control falls to the default result.
            if (serviceResponse is not null && serviceResponse.IsSuccess && serviceResponse.Data is not null)
            {
                return new PagedResult<ProductUnitResponseModel>
                {
                    Items = serviceResponse.Data.DataList,
                    TotalCount = serviceResponse.Data.TotalCount
                };
            }
        }
        catch (Exception)
        {
        }

        // Also reached when the API call throws, since the catch block above does nothing.
        return new PagedResult<ProductUnitResponseModel>();
    }

    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        var dialog = new ProductUnitCreateView();

        var dialogViewModel = new ProductUnitFormViewModel();

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }

    [RelayCommand]
    private async Task OpenEditDialogAsync(ProductUnitResponseModel? clickedUnit)
    {
        if (clickedUnit is null) return;

        var dialog = new ProductUnitEditView();

        var dialogViewModel = new ProductUnitFormViewModel();
        // The unit is loaded by Id before the window receives the form, so bindings see loaded
        // values from the start.
        await dialogViewModel.LoadUnitDataAsync(clickedUnit.Id);

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }
}
