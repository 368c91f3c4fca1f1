using Avalonia.Controls;
using SmartLedgerAPP.Features.Shell;

namespace SmartLedgerAPP.Features.MasterSetupFeatures;

/// <summary>
/// Main view for Master Setup page with multiple sub-tabs
/// </summary>
public partial class MasterSetupView : UserControl
{
    public MasterSetupView()
    {
        // Loads the markup; its bindings expect a MasterSetupViewModel as DataContext.
        InitializeComponent();
    }
}
