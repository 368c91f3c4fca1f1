/*
 * Avalonia user control whose constructor loads its layout from the matching XAML markup.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.PurifiedWaterProductFeatures;

public partial class PurifiedWaterProductListView : UserControl
{
    public PurifiedWaterProductListView()
    {
        InitializeComponent();
    }
}
