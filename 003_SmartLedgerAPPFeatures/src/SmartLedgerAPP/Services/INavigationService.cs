using System.ComponentModel;
using SmartLedgerAPP.ViewModels;

namespace SmartLedgerAPP.Services;

/// <summary>The page shown in the main window and the way back (implemented by NavigationService).</summary>
public interface INavigationService : INotifyPropertyChanged
{
    ViewModelBase CurrentView { get; }
    void NavigateTo<TViewModel>() where TViewModel : ViewModelBase;
    void ResetTo<TViewModel>() where TViewModel : ViewModelBase;
    void GoBack();
}
