/*
 * Hosts the app's main window, and pairs it with a view model that exposes the injected navigation
 * service for bindings.
 */
using Avalonia.Controls;
using SmartLedgerAPP.Services;
using SmartLedgerAPP.ViewModels;

namespace SmartLedgerAPP.Features.MainWindow
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }

    public class MainWindowViewModel(INavigationService navigationService) : ViewModelBase
    {
        public INavigationService Navigation { get; } = navigationService;
    }
}
