using Avalonia.Controls;
using Avalonia.Interactivity;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.SalaryPayoutFeatures;

// The window is built in code (SalaryPayoutDetailView.Layout.cs); its Close button uses this handler.
public partial class SalaryPayoutDetailView : Window
{
    private void OnCloseClick(object? sender, RoutedEventArgs e)
    {
        Close();
    }
}
