using Admin.App.Apis;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.ExpenseFeatures.ExpenseRecordFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using System;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.ExpenseFeatures.ExpenseRecordFeatures;

/// <summary>
/// Marker message with no payload; the expense record form sends it after a create, update or
/// delete so the list reloads from the server.
/// </summary>
public record RefreshExpenseRecordsMessage;

public partial class ExpenseRecordListViewModel : ViewModelBase, IRecipient<RefreshExpenseRecordsMessage>, ITabRefreshable
{
    private readonly ApiService _apiService;

    public DataListViewModel<ExpenseRecordResponseModel> DataGrid { get; }

    private ExpenseRecordListRequestModel Request { get; set; } = new();

    public ExpenseRecordListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();

        // The messenger holds this view model weakly, so no unregister is needed, but refreshes
        // stop once nothing else references it.
        WeakReferenceMessenger.Default.Register<RefreshExpenseRecordsMessage>(this);

        DataGrid = new DataListViewModel<ExpenseRecordResponseModel>(ServerReloadAsync);
    }

    public void Receive(RefreshExpenseRecordsMessage message)
    {
        // Not awaited; the message sender continues while the reload runs.
        _ = DataGrid.ReloadServerDataAsync();
    }

    public Task RefreshAsync() => DataGrid.ReloadServerDataAsync();

    private async Task<PagedResult<ExpenseRecordResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            // The request object persists across reloads, so only the page settings change between
            // calls.
            Request.PageSetting = pageSetting;
            var response = await _apiService.ExpenseRecordListPaginated(Request);

            // A null or failed response, missing data or an exception all yield an empty page
            // instead of an error.
            if (response is not null && response.IsSuccess && response.Data is not null)
            {
                return new PagedResult<ExpenseRecordResponseModel>
                {
                    Items = response.Data.DataList,
                    TotalCount = response.Data.TotalCount
                };
            }
        }
        catch (Exception)
        {
        }

        return new PagedResult<ExpenseRecordResponseModel>();
    }

    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        var dialog = new ExpenseRecordCreateView();
        var dialogViewModel = new ExpenseRecordFormViewModel();
        dialogViewModel.InitializeForCreate();
        dialog.DataContext = dialogViewModel;

        // Outside a classic desktop lifetime no dialog is shown and the command simply completes.
        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow!);
        }
    }

    [RelayCommand]
    private async Task OpenEditDialogAsync(ExpenseRecordResponseModel? selected)
    {
        if (selected is null) return;

        var dialog = new ExpenseRecordEditView();
        var dialogViewModel = new ExpenseRecordFormViewModel();
        // Loaded by id before the dialog opens, so the form starts with the record's current
        // values.
        await dialogViewModel.InitializeForEditAsync(selected.Id);
        dialog.DataContext = dialogViewModel;

        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            await dialog.ShowDialog(desktop.MainWindow!);
        }
    }
}
