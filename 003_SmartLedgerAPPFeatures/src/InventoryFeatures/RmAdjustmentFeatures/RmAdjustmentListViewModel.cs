/*
 * Shows a server-paged grid of RM adjustments and keeps it current. The grid asks
 * ServerReloadAsync for each page, which sends the page settings to the API. A full reload happens
 * when a RefreshRmAdjustmentsMessage arrives, when the tab is refreshed, or after the create or
 * edit dialog closes with true. The replacement dialog instead swaps a single returned row in
 * place.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.InventoryFeatures.RmAdjustmentFeatures;
using Microsoft.Extensions.DependencyInjection;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Shared;
using System;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.InventoryFeatures.RmAdjustmentFeatures
{
    /// <summary>
    /// Carries no data; publishing it through the default weak-reference messenger makes every
    /// registered list reload.
    /// </summary>
    public record RefreshRmAdjustmentsMessage;

    public partial class RmAdjustmentListViewModel : ViewModelBase, IRecipient<RefreshRmAdjustmentsMessage>, ITabRefreshable
    {
        private readonly ApiService _apiService;

        public DataListViewModel<RmAdjustmentResponseModel> DataGrid { get; }
        private RmAdjustmentListRequestModel Request { get; set; } = new();

        public RmAdjustmentListViewModel()
        {
            _apiService = App.Current.Services.GetRequiredService<ApiService>();

            // The default messenger holds recipients weakly, so registering does not by itself
            // keep this view model alive.
            WeakReferenceMessenger.Default.Register<RefreshRmAdjustmentsMessage>(this);

            // The grid calls ServerReloadAsync with its current page settings whenever it needs a
            // page from the server.
            DataGrid = new DataListViewModel<RmAdjustmentResponseModel>(ServerReloadAsync);
        }

        public void Receive(RefreshRmAdjustmentsMessage message)
        {
            // Post queues the reload on the UI thread and returns at once, so the sender does not
            // wait for the reload to finish.
            Dispatcher.UIThread.Post(async () => await DataGrid.ReloadServerDataAsync());
        }

        public Task RefreshAsync()
            => DataGrid.ReloadServerDataAsync();

        /// <summary>
        /// One Request object is reused and only its PageSetting is replaced, so any other values
        /// set on Request carry over from page to page.
        /// </summary>
        private async Task<PagedResult<RmAdjustmentResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
        {
            try
            {
                Request.PageSetting = pageSetting;
                var response = await _apiService.RmAdjustmentListPaginated(Request);
                // A null response, a failure flag or missing data falls through to an empty
                // result, the same as a thrown exception.
                if (response != null && response.IsSuccess && response.Data != null)
                {
                    return new PagedResult<RmAdjustmentResponseModel>
                    {
                        Items = response.Data.DataList,
                        TotalCount = response.Data.TotalCount
                    };
                }
            }
            catch (Exception) { }

            return new PagedResult<RmAdjustmentResponseModel>();
        }

        [RelayCommand]
        private async Task OpenAddDialogAsync()
        {
            var dialog = new RmAdjustmentDialogView();
            var dialogViewModel = new RmAdjustmentDialogViewModel();

            // Loading runs before DataContext is set, so the dialog binds to data that is already
            // loaded.
            await dialogViewModel.InitializeForCreateAsync();
            dialog.DataContext = dialogViewModel;

            // Without a classic desktop lifetime and a main window, the dialog is never shown and
            // nothing reloads.
            if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime && lifetime.MainWindow != null)
            {
                var result = await dialog.ShowDialog<bool>(lifetime.MainWindow);
                // Only a true result triggers a server reload; cancelling or closing the dialog
                // leaves the grid as it is.
                if (result)
                {
                    await Dispatcher.UIThread.InvokeAsync(DataGrid.ReloadServerDataAsync);
                }
            }
        }

        [RelayCommand]
        private async Task OpenEditDialogAsync(RmAdjustmentResponseModel clickedAdjustment)
        {
            if (clickedAdjustment == null)
                return;

            var dialog = new RmAdjustmentDialogView();
            var dialogViewModel = new RmAdjustmentDialogViewModel();

            await dialogViewModel.InitializeForEditAsync(clickedAdjustment.Id);
            dialog.DataContext = dialogViewModel;

            if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime && lifetime.MainWindow != null)
            {
                var result = await dialog.ShowDialog<bool>(lifetime.MainWindow);
                if (result)
                {
                    await Dispatcher.UIThread.InvokeAsync(DataGrid.ReloadServerDataAsync);
                }
            }
        }

        [RelayCommand]
        private async Task OpenFillDeliveryDialogAsync(RmAdjustmentResponseModel clickedAdjustment)
        {
            // Fill and history share one dialog; allowFill is the only difference between them.
            await OpenReplacementDialogAsync(clickedAdjustment, allowFill: true);
        }

        [RelayCommand]
        private async Task OpenReplacementHistoryAsync(RmAdjustmentResponseModel clickedAdjustment)
        {
            await OpenReplacementDialogAsync(clickedAdjustment, allowFill: false);
        }

        private async Task OpenReplacementDialogAsync(RmAdjustmentResponseModel clickedAdjustment, bool allowFill)
        {
            if (clickedAdjustment == null)
                return;

            var dialog = new RmAdjustmentReplacementDialogView();
            var dialogViewModel = new RmAdjustmentReplacementDialogViewModel();

            await dialogViewModel.InitializeAsync(clickedAdjustment, allowFill);
            dialog.DataContext = dialogViewModel;

            if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime && lifetime.MainWindow != null)
            {
                // The dialog result is ignored here; a non-null UpdatedAdjustment is what signals
                // that something changed.
                await dialog.ShowDialog<bool>(lifetime.MainWindow);

                var updated = dialogViewModel.UpdatedAdjustment;
                if (updated != null)
                {
                    ReplaceRow(updated);
                }
            }
        }

        private void ReplaceRow(RmAdjustmentResponseModel updated)
        {
            // Searches only the rows already loaded on the current page and replaces the first one
            // with a matching Id; if no row matches, the grid is left unchanged.
            for (int i = 0; i < DataGrid.Items.Count; i++)
            {
                if (DataGrid.Items[i].Id == updated.Id)
                {
                    DataGrid.Items[i] = updated;
                    break;
                }
            }
        }
    }
}
