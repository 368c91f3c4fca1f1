/*
 * Fills the purified-water product grid with pages from the API and opens product add and edit
 * dialogs. ServerReloadAsync acts as the grid's loader: it sets the page settings on one reused
 * request, calls PurifiedWaterProductListPaginated and turns a successful response into a
 * PagedResult of items and total count. Reloads come from RefreshPurifiedWaterProductsMessage on
 * the weak messenger or from RefreshAsync.
 */
using Admin.App.Apis;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.MasterSetupFeatures.PurifiedWaterProductFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using System;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.PurifiedWaterProductFeatures;

// Message that asks the purified-water product list to reload its data
public record RefreshPurifiedWaterProductsMessage;

public partial class PurifiedWaterProductListViewModel : ViewModelBase, IRecipient<RefreshPurifiedWaterProductsMessage>, ITabRefreshable
{
    private readonly ApiService _apiService;

    public DataListViewModel<PurifiedWaterProductResponseModel> DataGrid { get; }

    private PurifiedWaterProductListRequestModel ProductRequest { get; set; } = new PurifiedWaterProductListRequestModel();

    public PurifiedWaterProductListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();

        // Registered weakly, so this view model is not kept alive by the messenger.
        WeakReferenceMessenger.Default.Register<RefreshPurifiedWaterProductsMessage>(this);

        DataGrid = new DataListViewModel<PurifiedWaterProductResponseModel>(ServerReloadAsync);
    }

    public void Receive(RefreshPurifiedWaterProductsMessage message)
    {
        // The reload is started and not awaited; the message handler returns before data arrives.
        _ = DataGrid.ReloadServerDataAsync();
    }

    public Task RefreshAsync() => DataGrid.ReloadServerDataAsync();

    private async Task<PagedResult<PurifiedWaterProductResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            // The request instance lives as long as the view model; each reload replaces its
            // PageSetting.
            ProductRequest.PageSetting = pageSetting;

            var serviceResponse = await _apiService.PurifiedWaterProductListPaginated(ProductRequest);

            if (serviceResponse is not null && serviceResponse.IsSuccess && serviceResponse.Data is not null)
            {
                return new PagedResult<PurifiedWaterProductResponseModel>
                {
                    Items = serviceResponse.Data.DataList,
                    TotalCount = serviceResponse.Data.TotalCount
                };
            }
        }
        catch (Exception)
        {
        }

        // Default result when the response is null or unsuccessful, Data is null, or the call
        // threw.
        return new PagedResult<PurifiedWaterProductResponseModel>();
    }

    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        var dialog = new PurifiedWaterProductCreateView();

        // The new product form is attached as is; nothing is preloaded for adding.
        var dialogViewModel = new PurifiedWaterProductFormViewModel();

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }

    [RelayCommand]
    private async Task OpenEditDialogAsync(PurifiedWaterProductResponseModel? clickedProduct)
    {
        // A null clicked product ends the command before any window is built.
        if (clickedProduct is null) return;

        var dialog = new PurifiedWaterProductEditView();

        var dialogViewModel = new PurifiedWaterProductFormViewModel();
        // Loading by Id finishes before DataContext is assigned, so the edit window's CloseAction
        // hook sees a filled form.
        await dialogViewModel.LoadProductDataAsync(clickedProduct.Id);

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }
}
