/*
 * Window that gives its AgentSetupFormViewModel data context a callback that closes this window,
 * so the view model can dismiss it.
 */
using System;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.AgentSetupFeatures;

/// <summary>
/// Popup window for creating a field-agent.
/// </summary>
public partial class AgentSetupCreateView : Window
{
    public AgentSetupCreateView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        // Skipped when CloseAction is already set, so an existing callback is never replaced.
        if (DataContext is AgentSetupFormViewModel formViewModel && formViewModel.CloseAction == null)
        {
            formViewModel.CloseAction = () => Close();
        }
    }
}
