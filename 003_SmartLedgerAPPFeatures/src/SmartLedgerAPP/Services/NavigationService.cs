/*
 * Tracks which view model is shown, resolving view models from the service provider and keeping
 * earlier ones on a back stack. Every forward or reset move first checks CanOpen, and a non-public
 * view model requested while unauthenticated redirects to a fresh LoginViewModel with history
 * cleared.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SmartLedgerAPP.Features.Auth;
using SmartLedgerAPP.ViewModels;
using System;
using System.Collections.Generic;

namespace SmartLedgerAPP.Services;

public partial class NavigationService(IServiceProvider serviceProvider) : ObservableObject, INavigationService
{
    [ObservableProperty]
    private ViewModelBase _currentView;

    private readonly Stack<ViewModelBase> _history = new();

    /// <summary>
    /// Computed from the stack, so each change to _history raises its change notice by hand.
    /// </summary>
    public bool CanGoBack => _history.Count > 0;

    public void NavigateTo<TViewModel>() where TViewModel : ViewModelBase
    {
        if (!CanOpen(typeof(TViewModel)))
        {
            ResetTo<LoginViewModel>();
            return;
        }

        var viewModel = (ViewModelBase)serviceProvider.GetService(typeof(TViewModel))!;
        NavigateTo(viewModel);
        // Runs after CurrentView is set, because the instance overload does not call OnNavigatedTo
        // itself.
        viewModel.OnNavigatedTo();
    }

    public void NavigateTo(ViewModelBase viewModel)
    {
        if (!CanOpen(viewModel.GetType()))
        {
            ResetTo<LoginViewModel>();
            return;
        }

        if (CurrentView != null)
        {
            _history.Push(CurrentView);
            OnPropertyChanged(nameof(CanGoBack));
        }
        CurrentView = viewModel;
    }

    public void ResetTo<TViewModel>() where TViewModel : ViewModelBase
    {
        // LoginViewModel skips the check, which keeps the redirect from recursing when it is not
        // public.
        if (typeof(TViewModel) != typeof(LoginViewModel) && !CanOpen(typeof(TViewModel)))
        {
            ResetTo<LoginViewModel>();
            return;
        }

        _history.Clear();
        OnPropertyChanged(nameof(CanGoBack));
        var viewModel = (ViewModelBase)serviceProvider.GetService(typeof(TViewModel))!;
        CurrentView = viewModel;
        viewModel.OnNavigatedTo();
    }

    private static bool CanOpen(Type viewModelType) =>
        TokenStore.IsAuthenticated || typeof(IPublicViewModel).IsAssignableFrom(viewModelType);

    public void GoBack()
    {
        // A restored view gets no OnNavigatedTo call, and an empty stack leaves CurrentView
        // unchanged.
        if (_history.TryPop(out var previousView))
        {
            CurrentView = previousView;
            OnPropertyChanged(nameof(CanGoBack));
        }
    }
}
