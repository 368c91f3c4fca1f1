/*
 * Shows a paginated list of raw-material stock balances and opens a manual-damage dialog for a
 * chosen row. DataGrid calls ServerReloadAsync with its page settings, which stores them in the
 * shared request model, fetches a page and wraps it in a PagedResult. Reloads come from
 * RefreshRmStockBalancesMessage over the weak messenger or from RefreshAsync.
 */
using System;
using System.Threading.Tasks;
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Features.InventoryFeatures.RmStockBalanceFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using Shared.Models;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;

using CommunityToolkit.Mvvm.Messaging;

namespace SmartLedgerAPP.Features.InventoryFeatures.RmStockBalanceFeatures
{
    /// <summary>
    /// Carries no data; broadcasting it makes every registered list reload.
    /// </summary>
    public record RefreshRmStockBalancesMessage;

    public partial class RmStockBalanceListViewModel : ViewModelBase, IRecipient<RefreshRmStockBalancesMessage>, ITabRefreshable
    {
        private readonly ApiService _apiService;
        /// <summary>
        /// One request instance is reused across reloads; only PageSetting is overwritten, so its
        /// other fields carry over between pages.
        /// </summary>
        private RmStockBalanceListRequestModel RmStockBalanceRequest { get; set; } = new RmStockBalanceListRequestModel();

        public DataListViewModel<RmStockBalanceResponseModel> DataGrid { get; }

        public RmStockBalanceListViewModel()
        {
            _apiService = App.Current.Services.GetRequiredService<ApiService>();
            // A weak registration, so the messenger alone does not keep this view model alive.
            WeakReferenceMessenger.Default.Register<RefreshRmStockBalancesMessage>(this);
            DataGrid = new DataListViewModel<RmStockBalanceResponseModel>(ServerReloadAsync);
        }

        public void Receive(RefreshRmStockBalancesMessage message)
        {
            // Not awaited, because Receive is synchronous.
            _ = DataGrid.ReloadServerDataAsync();
        }

        public Task RefreshAsync()
        {
            return DataGrid.ReloadServerDataAsync();
        }

        /// <summary>
        /// A null response, an unsuccessful response, missing data or an exception all produce an
        /// empty PagedResult, so the grid shows no rows instead of an error.
        /// </summary>
        private async Task<PagedResult<RmStockBalanceResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
        {
            try
            {
                RmStockBalanceRequest.PageSetting = pageSetting;
                var response = await _apiService.RmStockBalanceListPaginated(RmStockBalanceRequest);

                if (response is not null &&
                    response.IsSuccess &&
                    response.Data is not null)
                {
                    return new PagedResult<RmStockBalanceResponseModel>
                    {
                        Items = response.Data.DataList,
                        TotalCount = response.Data.TotalCount,
                    };
                }
            }
            catch (Exception)
            {
            }

            return new PagedResult<RmStockBalanceResponseModel>();
        }

        [RelayCommand]
        private async Task OpenDamageDialogAsync(RmStockBalanceResponseModel? clickedRow)
        {
            if (clickedRow is null) return;

            var dialog = new RmManualDamageCreateView();
            var vm = new RmManualDamageFormViewModel();
            // The form is loaded from the clicked row before it becomes the dialog's DataContext.
            vm.LoadRawMaterial(clickedRow);
            dialog.DataContext = vm;

            // Shown only under the classic desktop lifetime and awaited until it closes; nothing
            // here reloads the list afterwards.
            if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                await dialog.ShowDialog(desktop.MainWindow!);
            }
        }
    }
}
