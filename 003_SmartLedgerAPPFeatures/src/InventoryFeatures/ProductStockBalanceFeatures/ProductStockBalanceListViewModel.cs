/*
 * Shows a paged list of product stock balances fetched from the API and lets a row open a manual
 * damage dialog. The DataGrid list calls ServerReloadAsync with its current page settings whenever
 * it needs data. A RefreshProductStockBalancesMessage and a tab refresh both trigger that same
 * reload. Failed calls yield an empty page rather than an error.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.InventoryFeatures.ProductStockBalanceFeatures;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using Shared;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP.Features.InventoryFeatures.ProductStockBalanceFeatures;

namespace SmartLedgerAPP.Features.InventoryFeatures.ProductStockBalanceFeatures;

public record RefreshProductStockBalancesMessage;

public partial class ProductStockBalanceListViewModel : ViewModelBase, IRecipient<RefreshProductStockBalancesMessage>, ITabRefreshable
{
    public DataListViewModel<ProductStockBalanceResponseModel> DataGrid { get; }
    private readonly ApiService _apiService;

    /// <summary>
    /// One request object is reused for every reload, and only its PageSetting is overwritten each
    /// time.
    /// </summary>
    private ProductStockBalanceListRequestModel ProductStockBalanceRequest { get; set; } = new ProductStockBalanceListRequestModel();

    public ProductStockBalanceListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        // The weak messenger does not keep this view model alive, so messages stop arriving once
        // it is collected.
        WeakReferenceMessenger.Default.Register<RefreshProductStockBalancesMessage>(this);
        
        DataGrid = new DataListViewModel<ProductStockBalanceResponseModel>(ServerReloadAsync);
    }

    /// <summary>
    /// The reload task is not awaited here, so Receive returns before the new data arrives.
    /// </summary>
    public void Receive(RefreshProductStockBalancesMessage message) => DataGrid.ReloadServerDataAsync();
    public System.Threading.Tasks.Task RefreshAsync() => DataGrid.ReloadServerDataAsync();

    private async Task<PagedResult<ProductStockBalanceResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            ProductStockBalanceRequest.PageSetting = pageSetting;
            var response = await _apiService.ProductStockBalanceListPaginated(ProductStockBalanceRequest);
            // Both a success flag and non-null data are required; any other response, like any
            // exception, falls through to the empty result below.
            if (response is { IsSuccess: true, Data: not null })
            {
                return new PagedResult<ProductStockBalanceResponseModel>
                {
                    Items = response.Data.DataList,
                    TotalCount = response.Data.TotalCount
                };
            }

        }
        catch (Exception e)
        {
            // ignored
        }

        return new PagedResult<ProductStockBalanceResponseModel>();
    }
    
    [RelayCommand]
    private async Task OpenDamageDialogAsync(ProductStockBalanceResponseModel? clickedRow)
    {
        if (clickedRow == null)
        {
            return;
        }

        var dialog = new ProductManualDamageCreateView();

        var vm = new ProductManualDamageFormViewModel();
        // The clicked row is loaded into the form before the form becomes the dialog's
        // DataContext.
        vm.LoadProduct(clickedRow);

        dialog.DataContext = vm;

        // The modal dialog is shown only under a classic desktop lifetime, owned by the main
        // window; otherwise the command ends without showing anything.
        if (Avalonia.Application.Current?.ApplicationLifetime is Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }
}
