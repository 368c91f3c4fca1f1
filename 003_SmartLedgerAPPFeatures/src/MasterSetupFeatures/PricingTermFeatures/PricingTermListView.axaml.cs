/*
 * Avalonia user-control code-behind whose only job is loading its paired XAML layout.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.PricingTermFeatures;

public partial class PricingTermListView : UserControl
{
    public PricingTermListView()
    {
        // Builds the controls declared in the markup, so it must run first.
        InitializeComponent();
    }
}
