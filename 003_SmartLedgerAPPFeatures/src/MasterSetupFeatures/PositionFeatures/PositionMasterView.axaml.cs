/*
 * Avalonia user control whose constructor only loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.PositionFeatures;

public partial class PositionMasterView : UserControl
{
    public PositionMasterView()
    {
        // Builds the controls from the paired markup before the view is shown.
        InitializeComponent();
    }
}
