/*
 * Avalonia user control whose constructor only loads the layout declared in its paired markup.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.ExchangeRateFeatures;

public partial class ExchangeRateListView : UserControl
{
    public ExchangeRateListView()
    {
        InitializeComponent();
    }
}
