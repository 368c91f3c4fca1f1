/*
 * Drives the logged-in main window: a sidebar of pages, the active sub-page, a header, the
 * sidebar's collapse state and logout. Selecting a sidebar item builds that page's view model
 * through the item's factory, puts it in CurrentSubPage, and passes the page title and a dashboard
 * flag to the header. Collapse state starts from the saved preference, is saved only on manual
 * toggles, and is forced closed while the window is narrow. Page factories run inside
 * QuietNavigation, which suppresses the loading service when one is registered. SubTabItem keeps
 * its first page instance and refreshes it on later activations.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SmartLedgerAPP.ViewModels;
using SmartLedgerAPP.Layout;
using SmartLedgerAPP.Helpers;
using Admin.App.Apis;
using SmartLedgerAPP.Features.MasterSetupFeatures;
using System.Net.Http;
using SmartLedgerAPP.Features.Auth;
using SmartLedgerAPP.Services;

namespace SmartLedgerAPP.Features.Shell;

public partial class LoggedInShellViewModel : ViewModelBase
{
    private readonly INavigationService _navigation;
    private readonly IDialogService _dialogService;
    private readonly ApiService _apiService;

    [ObservableProperty]
    private ViewModelBase _currentSubPage;

    /// <summary>
    /// Starts from the stored preference; each change also raises a change notification for
    /// SidebarToggleTip.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SidebarToggleTip))]
    private bool _isSidebarCollapsed = SidebarPreference.IsCollapsed;

    public string SidebarToggleTip => IsSidebarCollapsed ? "မီနူး ဖွင့်ရန်" : "မီနူး ချုံ့ရန်";
    [ObservableProperty]
    private SidebarItem _selectedSidebarItem;
    public ObservableCollection<SidebarItem> SidebarItems { get; }
    public HeaderViewModel Header { get; }

    public LoggedInShellViewModel(
        SmartLedgerAPP.Services.INavigationService navigation,
        ApiService apiService,
        IDialogService dialogService)
    {
        _navigation = navigation;
        _dialogService = dialogService;
        _apiService = apiService;

        // The header must exist before the first selection below, because the dashboard factory
        // reads its selected year and month.
        Header = new HeaderViewModel(navigation, apiService);
        SidebarItems = new ObservableCollection<SidebarItem>
        {
            new SidebarItem("ပင်မစာမျက်နှာ", () => new SmartLedgerAPP.Features.Dashboard.DashboardViewModel(navigation, Header.SelectedYear.Value, Header.SelectedMonth.Value), iconKey: "IconNavDashboard", isEnabled: true),
            new SidebarItem("အခြေခံ အချက်အလက်များ", () => new MasterSetupViewModel(),iconKey: "IconNavMasterSetup", isEnabled: true),
            new SidebarItem("ဝန်ထမ်းနှင့် လစာ စီမံခန့်ခွဲမှူ", () => new SmartLedgerAPP.Features.StaffPayrollFeatures.StaffPayrollViewModel(),iconKey: "IconNavStaffPayroll", isEnabled: true),
            new SidebarItem("ကုန်ပစ္စည်း စီမံခန့်ခွဲမှု", () => new SmartLedgerAPP.Features.InventoryFeatures.InventoryViewModel(),iconKey: "IconNavInventory", isEnabled: true),
            new SidebarItem("အရောင်းအဝယ် စီမံခန့်ခွဲမှု", () => new SmartLedgerAPP.Features.SalesFeatures.SalesViewModel(),iconKey: "IconNavSales", isEnabled: true),
            new SidebarItem("အသုံးစရိတ် စီမံခန့်ခွဲမှု", () => new SmartLedgerAPP.Features.ExpenseFeatures.ExpenseViewModel(),iconKey: "IconNavExpense", isEnabled: true)
        };

        // Assigning the selection runs OnSelectedSidebarItemChanged, so the first page and the
        // header state are set up before the constructor returns.
        SelectedSidebarItem = SidebarItems.First();
    }

    [RelayCommand]
    private void ToggleSidebar()
    {
        IsSidebarCollapsed = !IsSidebarCollapsed;
        // Only manual toggles are saved, so the forced collapse on narrow windows never overwrites
        // the user's choice.
        SidebarPreference.Save(IsSidebarCollapsed);
    }

    /// <summary>
    /// Called by the view when the window crosses the auto-collapse
    /// breakpoint. While narrow we force the rail closed so the sidebar
    /// never crowds the grid; the user's preference is restored on widen.
    /// </summary>
    public void OnWindowNarrowChanged(bool isNarrow)
    {
        // Narrow windows always collapse the sidebar. When the window widens, the saved preference
        // decides: a stored false expands it again.
        IsSidebarCollapsed = isNarrow || SidebarPreference.IsCollapsed;
    }

    partial void OnSelectedSidebarItemChanged(SidebarItem value)
    {
        if (value is null) return;
        CurrentSubPage = value.Content;

        // Tell the header whether the active page is the dashboard so it can
        // show or hide the Export button accordingly.
        bool isDashboard = value.Title == "ပင်မစာမျက်နှာ";
        // This flag depends on the title matching the first sidebar item's title exactly, so
        // renaming one without the other hides the Export button on the dashboard.
        Header.UpdateForPage(value.Title, isDashboard);
    }

    // ---------------------------------------------------------
    // LOGOUT & CONFIRM
    // ---------------------------------------------------------
    [RelayCommand]
    private async Task LogoutAsync()
    {
        var confirmed = await _dialogService.ConfirmDialogAsync("အတည်ပြုပါ", "အကောင့်မှ ထွက်ရန် သေချာပါသလား။", "ထွက်မည်");
        if (!confirmed) return;

        // The server is asked to revoke the token only when one is stored. Any failure there is
        // ignored, so local sign-out still completes.
        var refreshToken = TokenStore.RefreshToken;
        if (!string.IsNullOrWhiteSpace(refreshToken))
        {
            try { await _apiService.Logout(refreshToken); } catch { }
        }

        // Tokens are cleared before navigating, so the login page starts with no stored session.
        TokenStore.Clear();
        _navigation.ResetTo<SmartLedgerAPP.Features.Auth.LoginViewModel>();
    }
}

public class SidebarItem
{
    private ViewModelBase _instance;
    private readonly Func<ViewModelBase> _factory;
    public string Title { get; }
    public string IconKey { get; }
    public bool IsEnabled { get; }

    public SidebarItem(string title, Func<ViewModelBase> factory, string iconKey = null, bool isEnabled = true)
    {
        Title = title;
        IconKey = iconKey;
        _factory = factory;
        IsEnabled = isEnabled;
    }

    /// <summary>
    /// Calls the factory on every read, so each selection produces a new page view model and none
    /// of its state carries over.
    /// </summary>
    public ViewModelBase Content
    {
        get
        {
            using (QuietNavigation.Begin())
                return _factory();
        }
    }
}
/// <summary>
/// Returns the loading service's suppression handle. It returns null when there is no app, no
/// service provider or no registered loader, and a using on null does nothing.
/// </summary>
internal static class QuietNavigation
{
    public static IDisposable Begin()
    {
        var loader = App.Current?.Services?.GetService<SmartLedgerAPP.Services.ILoadingService>();
        return loader?.Suppress();
    }
}

public class SubTabItem
{
    private ViewModelBase _instance;
    private readonly Func<ViewModelBase> _factory;
    public string Header { get; }
    public string IconKey { get; }

    public SubTabItem(string header, Func<ViewModelBase> factory, string iconKey = null)
    {
        Header = header;
        _factory = factory;
        IconKey = iconKey;
    }

    public ViewModelBase Content
    {
        get
        {
            // Built lazily on first read and then reused, so a tab keeps its state across
            // switches.
            if (_instance is null)
            {
                using (QuietNavigation.Begin())
                    _instance = _factory();
            }
            return _instance;
        }
    }

    public void Activate()
    {
        // The first activation only creates the page; later activations
        // reload refreshable tabs with the loading indicator suppressed.
        bool isInitialization = (_instance == null);
        var vm = Content;

        // On the first activation, creating the page is its initial load, so only later
        // activations refresh. The scope ends as soon as RefreshAsync returns its task, so it
        // covers the refresh only up to its first await.
        if (!isInitialization && vm is ITabRefreshable refreshableTab)
        {
            using (QuietNavigation.Begin())
                _ = refreshableTab.RefreshAsync();
        }
    }

}
