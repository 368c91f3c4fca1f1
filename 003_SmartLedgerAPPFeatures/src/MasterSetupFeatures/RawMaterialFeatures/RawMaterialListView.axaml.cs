using Avalonia.Controls;
using Domain.Features.MasterSetupFeatures.RawMaterialFeatures;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.RawMaterialFeatures;

/// <summary>
/// Raw Material data grid (List) — code-behind is intentionally empty.
/// The <see cref="Reusable.DataList.DataListView" /> parent provides:
///   - Row click  →  RowClickCommand (opens Edit dialog)
///   - Add new  →  AddNewCommand  (opens Add dialog)
/// </summary>
public partial class RawMaterialListView : UserControl
{
    public RawMaterialListView()
    {
        // Builds the tree from the AXAML markup; without it the list, its bindings and row-click
        // behaviour never exist.
        InitializeComponent();
    }
}
