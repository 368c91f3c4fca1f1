/*
 * Avalonia user control whose constructor builds its content from the paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SmartLedgerAPP.Features.ExpenseFeatures.ExpenseRecordFeatures;

public partial class ExpenseRecordListView : UserControl
{
    public ExpenseRecordListView()
    {
        // Without this call the markup is never loaded and the control shows nothing.
        InitializeComponent();
    }
}
