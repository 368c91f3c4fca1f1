/*
 * Drives a paged list of expense types, where a DataListViewModel calls back into
 * ServerReloadAsync with page settings and that method queries the API and maps the reply into a
 * PagedResult. Reloads come from a RefreshExpenseTypesMessage on the weak messenger, from the tab
 * refresh hook, and after a successful delete. The add and edit commands prepare a dialog view
 * model first, then show it as a modal dialog over the desktop main window.
 */
using Admin.App.Apis;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Domain.Features.ExpenseFeatures.ExpenseTypeFeatures;
using Shared;
using SmartLedgerAPP.ViewModels;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;

namespace SmartLedgerAPP.Features.ExpenseFeatures.ExpenseTypeFeatures;

/// <summary>
/// An empty message that acts only as a signal: broadcasting it through the default weak messenger
/// makes each registered list reload.
/// </summary>
public record RefreshExpenseTypesMessage;

public partial class ExpenseTypeListViewModel : ViewModelBase, IRecipient<RefreshExpenseTypesMessage>, ITabRefreshable
{
    private readonly ApiService _apiService;
    private readonly IDialogService _dialogService;

    public DataListViewModel<ExpenseTypeResponseModel> DataGrid { get; }

    /// <summary>
    /// Reused across loads, and only PageSetting is overwritten per call, so any other fields set
    /// on it carry over between pages.
    /// </summary>
    private ExpenseTypeListRequestModel Request { get; set; } = new();

    public ExpenseTypeListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _dialogService = App.Current.Services.GetRequiredService<IDialogService>();

        // The registration is weak, so the messenger does not keep this view model alive.
        WeakReferenceMessenger.Default.Register<RefreshExpenseTypesMessage>(this);

        // The grid owns paging and calls ServerReloadAsync whenever it needs a page.
        DataGrid = new DataListViewModel<ExpenseTypeResponseModel>(ServerReloadAsync);
    }

    public void Receive(RefreshExpenseTypesMessage message)
    {
        // Receive is synchronous, so the reload task is discarded rather than awaited.
        _ = DataGrid.ReloadServerDataAsync();
    }

    public Task RefreshAsync()
    {
        return DataGrid.ReloadServerDataAsync();
    }

    private async Task<PagedResult<ExpenseTypeResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            Request.PageSetting = pageSetting;
            var response = await _apiService.ExpenseTypeListPaginated(Request);

            // A null response, a failed call, missing data or a thrown exception all reach the
            // empty PagedResult, so the grid shows no rows instead of an error.
            if (response is not null && response.IsSuccess && response.Data is not null)
            {
                return new PagedResult<ExpenseTypeResponseModel>
                {
                    Items = response.Data.DataList,
                    TotalCount = response.Data.TotalCount
                };
            }
        }
        catch (Exception)
        {
            // ignore
        }

        return new PagedResult<ExpenseTypeResponseModel>();
    }

    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        var dialog = new ExpenseTypeDialogView();
        var dialogViewModel = new ExpenseTypeDialogViewModel();
        await dialogViewModel.InitializeForCreateAsync();
        dialog.DataContext = dialogViewModel;

        // The dialog is shown only under a desktop lifetime; otherwise the prepared dialog is
        // never displayed.
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow!);
        }
    }

    [RelayCommand]
    private async Task OpenEditDialogAsync(ExpenseTypeResponseModel? selected)
    {
        if (selected is null)
        {
            return;
        }

        var dialog = new ExpenseTypeDialogView();
        var dialogViewModel = new ExpenseTypeDialogViewModel();
        // Fetches the existing record by Id before the view binds to it.
        await dialogViewModel.LoadAsync(selected.Id);
        dialog.DataContext = dialogViewModel;

        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow!);
        }
    }

    [RelayCommand]
    private async Task DeleteAsync(ExpenseTypeResponseModel? selected)
    {
        if (selected is null)
        {
            return;
        }

        // The string is passed to the confirmation prompt as the label of the item being deleted.
        var confirmed = await _dialogService.ConfirmDeleteAsync("အသုံးစရိတ် အမျိုးအစား");
        if (!confirmed)
        {
            return;
        }

        var response = await _apiService.ExpenseTypeDelete(selected.Id);
        // The grid reloads only after a successful delete; otherwise the list stays as it was.
        if (response.IsSuccess)
        {
            await DataGrid.ReloadServerDataAsync();
        }
    }
}
