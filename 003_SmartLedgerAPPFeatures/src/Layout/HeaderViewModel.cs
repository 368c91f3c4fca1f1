using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Admin.App.Apis;
using Avalonia.Media.Imaging;
using Avalonia.Styling;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SmartLedgerAPP.Features.Auth;
using SmartLedgerAPP.Features.Dashboard;
using SmartLedgerAPP.Features.UserProfileFeatures;
using SmartLedgerAPP.Helpers;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;

namespace SmartLedgerAPP.Layout;

/// <summary>
/// The shell's header: the page title, the dashboard's year and month, the Light/Dark switch and
/// the signed-in user's name and picture, which open My profile.
/// </summary>
public partial class HeaderViewModel : ViewModelBase
{
    private const int YearsShown = 5;

    private readonly INavigationService _navigation;
    private readonly ApiService _apiService;

    public IReadOnlyList<PeriodOption> YearOptions { get; }
    public IReadOnlyList<PeriodOption> MonthOptions { get; }

    [ObservableProperty] private PeriodOption _selectedYear;
    [ObservableProperty] private PeriodOption _selectedMonth;
    [ObservableProperty] private string _pageTitle = string.Empty;

    /// <summary>The year and month pickers only steer the dashboard, so they show only there.</summary>
    [ObservableProperty] private bool _isDashboard;

    [ObservableProperty] private string _displayName = string.Empty;
    [ObservableProperty] private string _position = string.Empty;
    [ObservableProperty] private Bitmap? _profileImage;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsLightTheme))]
    private bool _isDarkTheme;

    public bool IsLightTheme => !IsDarkTheme;

    public HeaderViewModel(INavigationService navigation, ApiService apiService)
    {
        _navigation = navigation;
        _apiService = apiService;

        var today = DateTime.Today;
        YearOptions = Enumerable.Range(0, YearsShown)
            .Select(i => today.Year - i)
            .Select(y => new PeriodOption(y, y.ToString(CultureInfo.InvariantCulture)))
            .ToList();
        MonthOptions = Enumerable.Range(1, 12)
            .Select(m => new PeriodOption(m, CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(m)))
            .ToList();
        // Set through the fields: the shell reads them before any dashboard exists to be told.
        _selectedYear = YearOptions[0];
        _selectedMonth = MonthOptions[today.Month - 1];

        IsDarkTheme = ThemeManager.IsDark;

        WeakReferenceMessenger.Default.Register<HeaderViewModel, UserProfileChangedMessage>(this, (vm, _) => vm.LoadUser());
        LoadUser();
    }

    public void UpdateForPage(string title, bool isDashboard)
    {
        PageTitle = title;
        IsDashboard = isDashboard;
    }

    partial void OnSelectedYearChanged(PeriodOption value) => SendPeriod();

    partial void OnSelectedMonthChanged(PeriodOption value) => SendPeriod();

    private void SendPeriod()
    {
        if (SelectedYear is null || SelectedMonth is null)
            return;
        WeakReferenceMessenger.Default.Send(new DashboardPeriodChangedMessage(SelectedYear.Value, SelectedMonth.Value));
    }

    [RelayCommand]
    private void SetLightTheme() => ApplyTheme(ThemeVariant.Light);

    [RelayCommand]
    private void SetDarkTheme() => ApplyTheme(ThemeVariant.Dark);

    private void ApplyTheme(ThemeVariant variant)
    {
        ThemeManager.SetTheme(variant);
        IsDarkTheme = ThemeManager.IsDark;
    }

    [RelayCommand]
    private void OpenProfile() => _navigation.NavigateTo<UserProfileViewModel>();

    /// <summary>Reads the name from TokenStore (set at sign-in and by My profile) and fetches the picture.</summary>
    private void LoadUser()
    {
        DisplayName = TokenStore.DisplayName;
        Position = TokenStore.Position;
        _ = LoadProfileImageAsync(TokenStore.ProfileImagePath);
    }

    private async Task LoadProfileImageAsync(string? path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            ProfileImage = null;
            return;
        }

        try
        {
            var bytes = await _apiService.GetUserProfileImageBytes(path);
            // A missing picture or a failed download leaves the account icon in place.
            if (bytes is null || bytes.Length == 0)
                return;
            using var stream = new MemoryStream(bytes);
            ProfileImage = new Bitmap(stream);
        }
        catch
        {
        }
    }
}
