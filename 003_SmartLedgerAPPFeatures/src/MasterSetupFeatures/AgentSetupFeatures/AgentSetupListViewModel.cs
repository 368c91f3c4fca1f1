/*
 * Lists agent setups in a paged grid that fetches each page from the server, and opens dialogs to
 * create or edit one agent. The grid calls ServerReloadAsync with page settings, which are written
 * into one shared request object before the API reply is turned into a PagedResult. A reload runs
 * when the tab calls RefreshAsync or when a RefreshAgentSetupsMessage arrives on the default
 * messenger.
 */
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Domain.Features.MasterSetupFeatures.AgentSetupFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using System;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.AgentSetupFeatures
{
    // Message pattern for inter-component communication
    public record RefreshAgentSetupsMessage
    {
        public RefreshAgentSetupsMessage() { }
    }

    public partial class AgentSetupListViewModel : ViewModelBase, IRecipient<RefreshAgentSetupsMessage>, ITabRefreshable
    {
        private readonly ApiService _apiService;

        // DataList ViewModel
        public DataListViewModel<AgentSetupResponseModel> DataGrid { get; }

        // Request model for filtering
        private AgentSetupListRequestModel AgentRequest { get; set; } = new();

        public AgentSetupListViewModel()
        {
            // Resolved from the app's service container, so App.Current.Services must be built
            // before this view model is created.
            _apiService = App.Current.Services.GetRequiredService<ApiService>();

            // Register for refresh messages
            WeakReferenceMessenger.Default.Register<RefreshAgentSetupsMessage>(this);

            // Initialize DataGrid with server reload
            DataGrid = new DataListViewModel<AgentSetupResponseModel>(ServerReloadAsync);
        }

        /// <summary>
        /// The reload task is discarded, so Receive returns before the grid has new data.
        /// </summary>
        public void Receive(RefreshAgentSetupsMessage message)
        {
            // Refresh data when message is received
            _ = DataGrid.ReloadServerDataAsync();
        }

        public Task RefreshAsync() => DataGrid.ReloadServerDataAsync();

        /// <summary>
        /// A null reply, IsSuccess false, null Data or a thrown exception all give an empty
        /// PagedResult instead of an error, so the grid just shows no rows.
        /// </summary>
        private async Task<PagedResult<AgentSetupResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
        {
            try
            {
                // The same AgentRequest instance is reused for every page load, so other fields
                // set on it carry over and only PageSetting is replaced on each call.
                AgentRequest.PageSetting = pageSetting;

                var res = await _apiService.AgentSetupListPaginated(AgentRequest);

                if (res != null && res.IsSuccess && res.Data != null)
                {
                    return new PagedResult<AgentSetupResponseModel>
                    {
                        Items = res.Data.DataList,
                        TotalCount = res.Data.TotalCount
                    };
                }
            }
            catch (Exception)
            {
            }

            return new PagedResult<AgentSetupResponseModel>();
        }

        [RelayCommand]
        private async Task OpenAddDialogAsync()
        {
            // Create the form view and view model
            var dialog = new AgentSetupCreateView();
            // Each dialog gets a new form view model, so values from one add session do not carry
            // into the next.
            var dialogViewModel = new AgentSetupFormViewModel();

            // Initialize with default values for create mode
            await dialogViewModel.InitializeForCreateAsync();

            dialog.DataContext = dialogViewModel;

            // Show dialog
            if (Avalonia.Application.Current?.ApplicationLifetime is
            Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime desktop)
            {
                // Awaits until the dialog closes; under any other application lifetime nothing is
                // shown.
                await dialog.ShowDialog(desktop.MainWindow!);
            }
        }

        [RelayCommand]
        private async Task OpenEditDialogAsync(AgentSetupResponseModel? clickedAgent)
        {
            // A null row opens no dialog.
            if (clickedAgent is null) return;

            // Create the form view and view model
            var dialog = new AgentSetupEditView();
            // The dropdown sources are initialized before LoadAgentDataAsync fills the form from
            // clickedAgent.Id.
            var dialogViewModel = new AgentSetupFormViewModel();

            // Initialize dropdowns first
            await dialogViewModel.InitializeAsync();
            // Then load the specific agent data
            await dialogViewModel.LoadAgentDataAsync(clickedAgent.Id);

            // DataContext is set only after both loads finish, so the view binds to a filled form.
            dialog.DataContext = dialogViewModel;

            // Show dialog
            if (Avalonia.Application.Current?.ApplicationLifetime is
            Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime desktop)
            {
                await dialog.ShowDialog(desktop.MainWindow!);
            }
        }
    }
}
