/*
 * Avalonia window that builds its layout from markup and closes itself from a click handler.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;

public partial class EmployeeDetailHistoryWindow : Window
{
    public EmployeeDetailHistoryWindow()
    {
        // Loads the markup-defined layout and controls into this window.
        InitializeComponent();
    }

    private void CloseButton_Click(object? sender, RoutedEventArgs e)
    {
        Close();
    }
}
