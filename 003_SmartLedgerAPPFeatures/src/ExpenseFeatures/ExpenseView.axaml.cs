/*
 * Code-behind for the expense view that loads its XAML markup on construction.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SmartLedgerAPP.Features.ExpenseFeatures;

public partial class ExpenseView : UserControl
{
    public ExpenseView()
    {
        InitializeComponent();
    }
}
