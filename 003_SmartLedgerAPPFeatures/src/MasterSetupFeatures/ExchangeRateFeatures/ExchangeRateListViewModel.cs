/*
 * Loads exchange rates page by page for a DataListViewModel grid and opens dialogs to add or edit
 * a rate. The grid is built with ServerReloadAsync as its loader, which puts the requested page
 * settings into a single reused request and turns a successful API response into a PagedResult.
 * Reloads are triggered either by a RefreshExchangeRateMessage on the weak messenger or by
 * RefreshAsync.
 */
using Admin.App.Apis;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.MasterSetupFeatures.ExchangeRateFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using System;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.ExchangeRateFeatures;

// Message that asks the exchange rate list to reload its data
public record RefreshExchangeRateMessage;

public partial class ExchangeRateListViewModel : ViewModelBase, IRecipient<RefreshExchangeRateMessage>, ITabRefreshable
{
    private readonly ApiService _apiService;

    public DataListViewModel<ExchangeRateResponseModel> DataGrid { get; }

    private ExchangeRateListRequestModel ExchangeRateRequest { get; set; } = new ExchangeRateListRequestModel();

    public ExchangeRateListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();

        // Weakly registered, so the messenger never keeps this view model alive; each
        // RefreshExchangeRateMessage it delivers reloads the grid.
        WeakReferenceMessenger.Default.Register<RefreshExchangeRateMessage>(this);

        DataGrid = new DataListViewModel<ExchangeRateResponseModel>(ServerReloadAsync);
    }

    public void Receive(RefreshExchangeRateMessage message)
    {
        _ = DataGrid.ReloadServerDataAsync();
    }

    /// <summary>
    /// Unlike Receive, this returns the reload task so a caller can await it.
    /// </summary>
    public Task RefreshAsync() => DataGrid.ReloadServerDataAsync();

    private async Task<PagedResult<ExchangeRateResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            ExchangeRateRequest.PageSetting = pageSetting;

            var serviceResponse = await _apiService.ExchangeRateListPaginated(ExchangeRateRequest);

            // All three checks must hold to fill the grid; anything else falls through to the
            // default result below.
            if (serviceResponse is not null && serviceResponse.IsSuccess && serviceResponse.Data is not null)
            {
                return new PagedResult<ExchangeRateResponseModel>
                {
                    Items = serviceResponse.Data.DataList,
                    TotalCount = serviceResponse.Data.TotalCount
                };
            }
        }
        catch (Exception)
        {
        }

        // Exceptions from the API call are caught above, so a failed load yields a default
        // PagedResult instead of an error.
        return new PagedResult<ExchangeRateResponseModel>();
    }

    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        var dialog = new ExchangeRateCreateView();

        var dialogViewModel = new ExchangeRateFormViewModel();

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }

    [RelayCommand]
    private async Task OpenEditDialogAsync(ExchangeRateResponseModel? clickedExchangeRate)
    {
        if (clickedExchangeRate is null) return;

        var dialog = new ExchangeRateEditView();

        var dialogViewModel = new ExchangeRateFormViewModel();
        // The rate is loaded by Id before the window gets its DataContext, so the form binds to
        // filled data.
        await dialogViewModel.LoadExchangeRateDataAsync(clickedExchangeRate.Id);

        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow);
        }
    }
}
