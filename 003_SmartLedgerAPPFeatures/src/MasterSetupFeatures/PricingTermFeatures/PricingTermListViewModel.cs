/*
 * Serves a paged pricing-term grid from the API and opens add and edit dialogs for pricing terms.
 * ServerReloadAsync, passed to the grid as its loader, stores the page settings on one long-lived
 * request and converts a successful response into a PagedResult. Either a
 * RefreshPricingTermsMessage through the weak messenger or a RefreshAsync call reloads the grid.
 */
using Admin.App.Apis;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.MasterSetupFeatures.PricingTermFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using System;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.PricingTermFeatures;

// Message that asks the pricing term list to reload its data
public record RefreshPricingTermsMessage;

public partial class PricingTermListViewModel : ViewModelBase, IRecipient<RefreshPricingTermsMessage>, ITabRefreshable
{
    private readonly ApiService _apiService;

    public DataListViewModel<PricingTermResponseModel> DataGrid { get; }

    private PricingTermListRequestModel PricingTermRequest { get; set; } = new PricingTermListRequestModel();

    public PricingTermListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();

        // Weakly registered: the messenger holds no strong reference, so this view model can be
        // collected without unregistering.
        WeakReferenceMessenger.Default.Register<RefreshPricingTermsMessage>(this);

        DataGrid = new DataListViewModel<PricingTermResponseModel>(ServerReloadAsync);
    }

    public void Receive(RefreshPricingTermsMessage message)
    {
        // The discarded task means completion or failure of this reload is not seen here.
        _ = DataGrid.ReloadServerDataAsync();
    }

    public Task RefreshAsync() => DataGrid.ReloadServerDataAsync();

    private async Task<PagedResult<PricingTermResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            // Only PageSetting changes between calls; any other field on the request keeps its
            // value.
            PricingTermRequest.PageSetting = pageSetting;

            var serviceResponse = await _apiService.PricingTermListPaginated(PricingTermRequest);

            if (serviceResponse is not null && serviceResponse.IsSuccess && serviceResponse.Data is not null)
            {
                return new PagedResult<PricingTermResponseModel>
                {
                    Items = serviceResponse.Data.DataList,
                    TotalCount = serviceResponse.Data.TotalCount
                };
            }
        }
        catch (Exception)
        {
        }

        // A null or failed response, missing Data, or a caught exception all end here with a
        // default PagedResult.
        return new PagedResult<PricingTermResponseModel>();
    }

    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        var dialog = new PricingTermCreateView();

        // The add form is attached without any preloading, unlike the edit path, which loads by Id
        // first.
        var dialogViewModel = new PricingTermFormViewModel();

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }

    [RelayCommand]
    private async Task OpenEditDialogAsync(PricingTermResponseModel? clickedPricingTerm)
    {
        if (clickedPricingTerm is null) return;

        var dialog = new PricingTermEditView();

        var dialogViewModel = new PricingTermFormViewModel();
        // Loading finishes before DataContext is assigned, so the edit window's CloseAction hook
        // runs on a filled form.
        await dialogViewModel.LoadPricingTermDataAsync(clickedPricingTerm.Id);

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }
}
