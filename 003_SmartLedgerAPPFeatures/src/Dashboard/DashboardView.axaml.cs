/*
 * Avalonia user control whose constructor only loads its XAML layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SmartLedgerAPP.Features.Dashboard;

public partial class DashboardView : UserControl
{
    public DashboardView()
    {
        // Builds the markup's controls; named elements exist only after this call.
        InitializeComponent();
    }
}
