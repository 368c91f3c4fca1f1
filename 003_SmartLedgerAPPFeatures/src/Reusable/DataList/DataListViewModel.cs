/*
 * Wraps a caller-supplied paged fetch function in bindable list state with search and page
 * navigation. The search, previous, next and page-size commands each update CurrentPage and the
 * shared CurrentPageSetting, then call ReloadServerDataAsync. That method computes the skip count,
 * awaits the fetch, refills Items and recomputes TotalItems and TotalPages. The constructor starts
 * a first load without awaiting it, and a reload that starts while IsLoading is set returns at
 * once. After each load, EmptyMessage comes from ListStateMessages.For, using the failure flag and
 * the applied search value.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared;
using SmartLedgerAPP.ViewModels;

namespace SmartLedgerAPP.Features.Reusable.DataList
{
    /// <summary>
    /// Reusable ViewModel for handling generic lists with search + serverside pagination.
    /// </summary>
    public partial class DataListViewModel<TItem> : ViewModelBase
    {
        /// <summary>
        /// Assigned once in the constructor; every reload passes it the CurrentPageSetting
        /// instance.
        /// </summary>
        private readonly Func<PageSettingModel, Task<PagedResult<TItem>>> _serverReloadFunc;
        private CancellationTokenSource? _searchCts;

        public PageSettingModel CurrentPageSetting { get; set; } = new PageSettingModel();

        #region Observable Properties

        [ObservableProperty] private bool _isLoading;
        [ObservableProperty] private string _searchText = string.Empty;
        [ObservableProperty] private int _totalItems;
        [ObservableProperty] private bool _isEmpty;
        [ObservableProperty] private string _emptyMessage = string.Empty;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(PreviousPageCommand))]
        private int _currentPage = 1;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(NextPageCommand))]
        private int _pageSize = 10;

        [ObservableProperty]
        private int _totalPages = 1;

        #endregion

        #region Data Collections

        /// <summary>
        /// Collection of items currently displayed on the page.
        /// </summary>
        public ObservableCollection<TItem> Items { get; } = new ObservableCollection<TItem>();

        public ObservableCollection<int> PageSizeOptions { get; } = new ObservableCollection<int> { 5, 10, 20, 50 };

        #endregion

        #region Commands

        /// <summary>
        /// Copies SearchText into the page setting here, so text typed but not yet searched changes
        /// neither the query nor the empty message. The page resets because the previous page
        /// number may be past the end of the filtered results.
        /// </summary>
        [RelayCommand]
        public async Task SearchAsync()
        {
            CurrentPageSetting.SearchValue = SearchText;
            CurrentPage = 1; // Reset to first page on new search
            CurrentPageSetting.PageNo = CurrentPage;
            await ReloadServerDataAsync();
        }

        /// <summary>
        /// Re-evaluated when CurrentPage changes and again at the end of every reload.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanGoToPreviousPage))]
        public async Task PreviousPageAsync()
        {
            CurrentPage--;
            CurrentPageSetting.PageNo = CurrentPage;
            await ReloadServerDataAsync();
        }

        private bool CanGoToPreviousPage() => CurrentPage > 1;

        [RelayCommand(CanExecute = nameof(CanGoToNextPage))]
        public async Task NextPageAsync()
        {
            CurrentPage++;
            CurrentPageSetting.PageNo = CurrentPage;
            await ReloadServerDataAsync();
        }

        /// <summary>
        /// With 3 pages, page 3 disables next. A change to TotalPages raises no notification of its
        /// own, so the reload re-notifies both commands.
        /// </summary>
        private bool CanGoToNextPage() => CurrentPage < TotalPages;

        /// <summary>
        /// Starts again at page 1 because the old page number can exceed the page count at the new
        /// size.
        /// </summary>
        [RelayCommand]
        public async Task ChangePageSizeAsync(int newSize)
        {
            PageSize = newSize;
            CurrentPage = 1; // Reset to first page
            CurrentPageSetting.PageSize = PageSize;
            CurrentPageSetting.PageNo = CurrentPage;
            await ReloadServerDataAsync();
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the DataListViewModel class.
        /// </summary>
        /// <param name="serverReloadFunc">Function to fetch paged data from the server.</param>
        public DataListViewModel(Func<PageSettingModel, Task<PagedResult<TItem>>> serverReloadFunc)
        {
            _serverReloadFunc = serverReloadFunc ?? throw new ArgumentNullException(nameof(serverReloadFunc));
            ReloadDataCommand = new AsyncRelayCommand(ReloadServerDataAsync);

            // Not awaited; exceptions from the fetch are caught inside the reload, which records
            // them as a failed load.
            _ = ReloadServerDataAsync();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reloads the data from the server using the current page settings.
        /// Serverside pagination and serverside filtering.
        /// </summary>
        public async Task ReloadServerDataAsync()
        {
            // Guards against overlapping fetches. A command issued during a load still changes
            // CurrentPage but does not fetch.
            if (IsLoading) return;

            var loadFailed = false;
            try
            {
                IsLoading = true;
                // Page 3 at size 10 gives (3 - 1) * 10 = 20 rows skipped.
                CurrentPageSetting.SkipCount = (CurrentPage - 1) * PageSize;

                // If no service is registered, loadingService is null and Suppress is not called;
                // a using on null is allowed.
                var loadingService = App.Current?.Services?.GetService(typeof(Services.ILoadingService))
                    as Services.ILoadingService;

                PagedResult<TItem>? result;

                using (loadingService?.Suppress())
                {
                    result = await _serverReloadFunc(CurrentPageSetting);
                }

                // The list is cleared before the result is checked, so a null result leaves it
                // empty.
                Items.Clear();

                if (result?.Items != null)
                {
                    foreach (var item in result.Items)
                    {
                        Items.Add(item);
                    }
                    TotalItems = result.TotalCount;
                    // 23 items at size 10 gives ceil(2.3) = 3 pages. 0 items gives 0, which the
                    // next line raises to 1.
                    TotalPages = (int)Math.Ceiling((double)TotalItems / PageSize);

                    if (TotalPages < 1) TotalPages = 1;
                }
                else
                {
                    // A null result or null Items counts as a failed load; TotalItems and
                    // TotalPages keep their previous values.
                    loadFailed = true;
                }
            }
            catch (Exception)
            {
                loadFailed = true;
            }
            finally
            {
                // Runs after both success and failure, so the empty state and the command states
                // always reflect the finished attempt.
                IsLoading = false;
                EmptyMessage = ListStateMessages.For(loadFailed, CurrentPageSetting.SearchValue);
                IsEmpty = Items.Count == 0;
                PreviousPageCommand.NotifyCanExecuteChanged();
                NextPageCommand.NotifyCanExecuteChanged();
            }
        }

        #endregion

        /// <summary>
        /// Manual reload command for the reusable complex grid.
        /// </summary>
        public IRelayCommand ReloadDataCommand { get; }
    }
}
