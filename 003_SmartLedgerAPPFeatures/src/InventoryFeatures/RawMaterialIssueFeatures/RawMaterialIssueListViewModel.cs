/*
 * Shows a server-paged list of raw material issues and opens dialogs to create or edit one. The
 * grid calls ServerReloadAsync for each page it needs. That method copies the page setting into
 * the shared request, calls the API service, and returns an empty page on any failure. The grid
 * reloads when a refresh message arrives, when the tab asks for a refresh, or after a dialog
 * closes with true.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.InventoryFeatures.RawMaterialIssueFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;

namespace SmartLedgerAPP.Features.InventoryFeatures.RawMaterialIssueFeatures;

public partial class RawMaterialIssueListViewModel
    : ViewModelBase,
        IRecipient<RefreshRawMaterialIssuesMessage>,
        ITabRefreshable
{
    private readonly Admin.App.Apis.ApiService _apiService;

    public DataListViewModel<RawMaterialIssueResponseModel> DataGrid { get; }
    /// <summary>
    /// One request object is reused on every reload, and only PageSetting is overwritten, so any
    /// other values set on it carry over between calls.
    /// </summary>
    private RawMaterialIssueListRequestModel Request { get; set; } = new();

    public RawMaterialIssueListViewModel()
    {
        _apiService = App.Current.Services.GetRequiredService<Admin.App.Apis.ApiService>();

        // The messenger holds this recipient weakly, so registering here does not by itself keep
        // the view model alive.
        WeakReferenceMessenger.Default.Register<RefreshRawMaterialIssuesMessage>(this);

        DataGrid = new DataListViewModel<RawMaterialIssueResponseModel>(ServerReloadAsync);
    }

    public void Receive(RefreshRawMaterialIssuesMessage message)
    {
        // The message can arrive on any thread, so the reload is posted to the UI thread and not
        // awaited by the sender.
        global::Avalonia.Threading.Dispatcher.UIThread.Post(async () =>
        {
            await DataGrid.ReloadServerDataAsync();
        });
    }

    public Task RefreshAsync() => DataGrid.ReloadServerDataAsync();

    private async Task<PagedResult<RawMaterialIssueResponseModel>> ServerReloadAsync(
        PageSettingModel pageSetting
    )
    {
        try
        {
            Request.PageSetting = pageSetting;

            var result = await _apiService.RawMaterialIssueListPaginated(Request);

            // A null result, a failed call or missing data all fall through to the empty page
            // below.
            if (result != null && result.IsSuccess && result.Data != null)
            {
                return new PagedResult<RawMaterialIssueResponseModel>
                {
                    Items = result.Data.DataList,
                    TotalCount = result.Data.TotalCount,
                };
            }
        }
        catch (Exception)
        {
            // Fallback to an empty result.
        }

        return new PagedResult<RawMaterialIssueResponseModel>();
    }

    [RelayCommand]
    private async Task OpenAddDialogAsync()
    {
        var dialog = new RawMaterialIssueDialogView();
        RawMaterialIssueDialogViewModel context = new();
        // Loading finishes before DataContext is set, so the dialog binds to initialised data.
        await context.InitializeForCreateAsync();

        dialog.DataContext = context;
        var parentWindow =
            (global::Avalonia.Application.Current?.ApplicationLifetime as global::Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime)
                ?.MainWindow;
        // Without a desktop main window no dialog is shown, and the grid reloads only when the
        // dialog returns true.
        if (parentWindow is not null && await dialog.ShowDialog<bool>(parentWindow))
        {
            await global::Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(
                DataGrid.ReloadServerDataAsync
            );
        }
    }

    [RelayCommand]
    private async Task OpenEditDialogAsync(RawMaterialIssueResponseModel? clickedIssue)
    {
        if (clickedIssue == null)
            return;

        var dialog = new RawMaterialIssueDialogView();
        RawMaterialIssueDialogViewModel context = new();
        // Loads the chosen issue by its Id before the dialog opens.
        await context.InitializeForEditAsync(clickedIssue.Id);

        dialog.DataContext = context;
        var parentWindow =
            (global::Avalonia.Application.Current?.ApplicationLifetime as global::Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime)
                ?.MainWindow;
        if (parentWindow is not null && await dialog.ShowDialog<bool>(parentWindow))
        {
            await global::Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(
                DataGrid.ReloadServerDataAsync
            );
        }
    }
}
