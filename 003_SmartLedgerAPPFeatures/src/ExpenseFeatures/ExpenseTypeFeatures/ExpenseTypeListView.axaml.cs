/*
 * Avalonia user control code-behind whose constructor just loads the control's generated XAML
 * layout.
 */
using Avalonia.Controls;
using SmartLedgerAPP.Features.Reusable.DataList;

namespace SmartLedgerAPP.Features.ExpenseFeatures.ExpenseTypeFeatures;

public partial class ExpenseTypeListView : UserControl
{
    public ExpenseTypeListView()
    {
        InitializeComponent(true);
    }
}
