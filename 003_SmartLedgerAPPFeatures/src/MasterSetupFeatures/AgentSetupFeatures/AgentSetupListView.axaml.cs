/*
 * Avalonia user control whose code-behind only builds its markup-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.VisualTree;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.AgentSetupFeatures;

public partial class AgentSetupListView : UserControl
{
    /// <summary>
    /// Named child controls exist only after InitializeComponent runs.
    /// </summary>
    public AgentSetupListView() => InitializeComponent();
}
