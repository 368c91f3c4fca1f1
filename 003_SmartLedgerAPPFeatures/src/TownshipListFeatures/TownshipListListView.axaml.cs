using Avalonia.Controls;

namespace SmartLedgerAPP.Features.TownshipListFeatures;

public partial class TownshipListListView : UserControl
{
    /// <summary>
    /// Loads the markup; bindings expect a TownshipListListViewModel as DataContext.
    /// </summary>
    public TownshipListListView() => InitializeComponent();
}
