using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.InventoryFeatures.RmPurchaseFeatures;

public partial class RmPurchaseListView : UserControl
{
    public RmPurchaseListView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Passing false skips loading the XAML, leaving the control empty.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
    }
}
