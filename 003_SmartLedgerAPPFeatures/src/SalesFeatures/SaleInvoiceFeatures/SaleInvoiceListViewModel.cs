/*
 * Backs a paged sale-invoice list: the DataListViewModel grid calls ServerReloadAsync with its
 * page settings, and a reload can also be started by a RefreshSaleInvoicesMessage or by the tab
 * via RefreshAsync. Create and edit actions open modal dialogs over the main window, each with a
 * SaleInvoiceFormViewModel that is initialized before the dialog is shown.
 */
using Admin.App.Apis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.SalesFeatures.SaleInvoiceFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared.Models;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using System;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.SalesFeatures.SaleInvoiceFeatures;

/// <summary>
/// Carries no data; sending it through WeakReferenceMessenger.Default makes this list reload its
/// current data.
/// </summary>
public record RefreshSaleInvoicesMessage;

public partial class SaleInvoiceListViewModel : ViewModelBase, IRecipient<RefreshSaleInvoicesMessage>, ITabRefreshable
{
    private readonly ApiService _apiService;
    public DataListViewModel<SaleInvoiceResponseModel> DataGrid { get; }

    /// <summary>
    /// Kept across reloads, and only PageSetting is overwritten on each call, so any other fields
    /// set on it stay in effect between pages.
    /// </summary>
    private SaleInvoiceListRequestModel InvoiceRequest { get; set; } = new();

    public SaleInvoiceListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        WeakReferenceMessenger.Default.Register<RefreshSaleInvoicesMessage>(this);

        DataGrid = new(ServerReloadAsync);
    }

    public void Receive(RefreshSaleInvoicesMessage message)
    {
        // The reload task is discarded, so Receive returns at once and this method does not
        // observe the task's outcome.
        _ = DataGrid.ReloadServerDataAsync();
    }

    public Task RefreshAsync() => DataGrid.ReloadServerDataAsync();

    /// <summary>
    /// Any failure, whether a null, unsuccessful or data-less response or a thrown exception,
    /// yields an empty PagedResult, so the grid shows no rows instead of an error.
    /// </summary>
    private async Task<Shared.PagedResult<SaleInvoiceResponseModel>> ServerReloadAsync(Shared.PageSettingModel pageSetting)
    {
        try
        {
            InvoiceRequest.PageSetting = pageSetting;
            var responseData = await _apiService.SaleInvoiceListPaginated(InvoiceRequest);

            if (responseData != null && responseData.IsSuccess && responseData.Data != null)
            {
                return new Shared.PagedResult<SaleInvoiceResponseModel>()
                {
                    Items = responseData.Data.DataList,
                    TotalCount = responseData.Data.TotalCount
                };
            }
        }
        catch (Exception) { }

        return new Shared.PagedResult<SaleInvoiceResponseModel>();
    }

    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        var dialog = new SaleInvoiceCreateView();
        var dialogViewModel = new SaleInvoiceFormViewModel();
        await dialogViewModel.InitializeForCreateAsync();
        dialog.DataContext = dialogViewModel;

        // The dialog is shown only under a classic desktop lifetime; the await lasts until the
        // dialog closes.
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow!);
        }
    }

    [RelayCommand]
    private async Task OpenEditDialogAsync(SaleInvoiceResponseModel clickedInvoice)
    {
        if (clickedInvoice == null) return;

        var dialog = new SaleInvoiceEditView();
        var dialogViewModel = new SaleInvoiceFormViewModel();
        await dialogViewModel.InitializeForEditAsync(clickedInvoice.Id);
        dialog.DataContext = dialogViewModel;

        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow!);
        }
    }
}
