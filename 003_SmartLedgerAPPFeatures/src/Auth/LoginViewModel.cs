/*
 * Drives the login screen. The Login command checks that both fields are filled in, then calls the
 * API with the bound request while the global loading indicator is suppressed. On success it hands
 * the response to TokenStore and resets navigation to the logged-in shell. Failures and exceptions
 * become text in ErrorMessage, and IsLoading is true for the whole call so the view can show its
 * own spinner.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Admin.App.Apis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Features.AuthFeatures;
using Shared;
using SmartLedgerAPP.Features.Shell;
using SmartLedgerAPP.Features.MainWindow;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;

namespace SmartLedgerAPP.Features.Auth;

public partial class LoginViewModel : ViewModelBase, IPublicViewModel
{
    private readonly MainWindowViewModel _mainWindowVm;
    private readonly INavigationService _navigation;
    private readonly ApiService _apiService;
    private readonly ILoadingService _loading;

    public string AppVersionLabel => "Beta 1.0.0";
    [ObservableProperty]
    private LoginRequestModel _request = new();
    [ObservableProperty]
    private string _errorMessage = string.Empty;
    [ObservableProperty]
    private bool _isLoading;

    public LoginViewModel(MainWindowViewModel mainWindowVm, INavigationService navigation, ApiService apiService, ILoadingService loading)
    {
        _mainWindowVm = mainWindowVm;
        _navigation = navigation;
        _apiService = apiService;
        _loading = loading;
    }

    [RelayCommand]
    private async Task Login()
    {
        if (string.IsNullOrWhiteSpace(Request.Username) ||
            string.IsNullOrWhiteSpace(Request.Password))
        {
            ErrorMessage = "Username and password are required.";
            return;
        }

        IsLoading = true;
        ErrorMessage = string.Empty;

        try
        {
            Result<LoginResponseModel> result;
            using (_loading.Suppress()) //  suppress global LoadingService on button spinner
            {
                result = await _apiService.Login(Request);
            }

            // Both a success flag and non-null Data are required, so a success result without data
            // falls through to the error message.
            if (result is { IsSuccess: true, Data: not null })
            {
                IsLoading = false;
                TokenStore.Apply(result.Data);

                // Keeps only the username, so the password is not left in the bound model after
                // navigating away.
                Request = new LoginRequestModel
                {
                    Username = Request.Username
                };

                _navigation.ResetTo<LoggedInShellViewModel>();
                return;
            }

            // result?.Message guards a null result, and a blank message falls back to the generic
            // text.
            ErrorMessage = string.IsNullOrWhiteSpace(result?.Message)
                ? "Authentication failed."
                : result.Message;
        }
        catch (Exception ex)
        {
            ErrorMessage = $"Connection error: {ex.Message}";
        }
        finally
        {
            // Runs on every path, including the early return after success and after a caught
            // exception.
            IsLoading = false;
        }
    }

}
