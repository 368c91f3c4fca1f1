/*
 * Shows accounts receivable in a server-paged grid and offers create, edit and delete actions. The
 * grid calls ServerReloadAsync with page settings. That method stores them on the shared Request
 * and fetches one page through ApiService. A failed or unsuccessful call gives an empty page. The
 * grid reloads on a RefreshAccountsReceivablesMessage, on RefreshAsync, and after a successful
 * delete. Dialog view models are loaded before being set as DataContext and shown modally over the
 * main window.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.ExpenseFeatures.AccountsReceivableFeatures;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;
using Avalonia.Controls.ApplicationLifetimes;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using Shared.Models;
using System;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.ExpenseFeatures.AccountsReceivableFeatures;

/// <summary>
/// Message with no payload; receiving it reloads the grid.
/// </summary>
public record RefreshAccountsReceivablesMessage;

public partial class AccountsReceivableListViewModel : ViewModelBase, IRecipient<RefreshAccountsReceivablesMessage>, ITabRefreshable
{
    private readonly ApiService _apiService;
    private readonly IDialogService _dialogService;

    public DataListViewModel<AccountsReceivableResponseModel> DataGrid { get; }
    /// <summary>
    /// One instance is reused for every reload, and only PageSetting is overwritten each time, so
    /// any other values on it persist between calls.
    /// </summary>
    private AccountsReceivableListRequestModel Request { get; set; } = new();

    public AccountsReceivableListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _dialogService = App.Current.Services.GetRequiredService<IDialogService>();
        // A weak registration does not keep this view model alive through the messenger.
        WeakReferenceMessenger.Default.Register<RefreshAccountsReceivablesMessage>(this);
        // Built after the services are resolved, because the reload callback uses _apiService.
        DataGrid = new DataListViewModel<AccountsReceivableResponseModel>(ServerReloadAsync);
    }

    /// <summary>
    /// The reload task is not awaited, so Receive returns before the data arrives.
    /// </summary>
    public void Receive(RefreshAccountsReceivablesMessage message) =>
        DataGrid.ReloadServerDataAsync();

    public Task RefreshAsync() => DataGrid.ReloadServerDataAsync();

    private async Task<PagedResult<AccountsReceivableResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            Request.PageSetting = pageSetting;
            var response = await _apiService.AccountsReceivableListPaginated(Request);
            // A null response, IsSuccess false or null Data all fall through to an empty page.
            if (response is not null && response.IsSuccess && response.Data is not null)
            {
                return new PagedResult<AccountsReceivableResponseModel>
                {
                    Items = response.Data.DataList,
                    TotalCount = response.Data.TotalCount
                };
            }
        }
        catch (Exception)
        {
        }
        // Reached on an exception or an unsuccessful response, so the grid gets an empty page
        // instead of an error.
        return new PagedResult<AccountsReceivableResponseModel>();
    }

    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        var dialog = new AccountsReceivableDialogView();
        var dialogViewModel = new AccountsReceivableDialogViewModel();
        // Loaded before it becomes the DataContext, so the view binds to initialized state.
        await dialogViewModel.InitializeForCreateAsync();
        dialog.DataContext = dialogViewModel;

        // The dialog is shown only under a classic desktop lifetime; otherwise nothing appears.
        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow!);
        }
    }

    [RelayCommand]
    private async Task OpenEditDialogAsync(AccountsReceivableResponseModel? selected)
    {
        // A null selection does nothing.
        if (selected is null) return;

        var dialog = new AccountsReceivableDialogView();
        var dialogViewModel = new AccountsReceivableDialogViewModel();
        await dialogViewModel.LoadAsync(selected.Id);
        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow!);
        }
    }

    [RelayCommand]
    private async Task DeleteAsync(AccountsReceivableResponseModel? selected)
    {
        if (selected is null) return;

        // Stops unless the user confirms the deletion.
        if (!await _dialogService.ConfirmDeleteAsync("ရရန်ရှိ စာရင်း")) return;

        var result = await _apiService.AccountsReceivableDelete(selected.Id);
        // Reloads only on success; a failed delete leaves the list as it was.
        if (result.IsSuccess)
        {
            await DataGrid.ReloadServerDataAsync();
        }
    }
}
