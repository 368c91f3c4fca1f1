/*
 * Code-behind for an Avalonia user control whose layout comes from its paired XAML.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SmartLedgerAPP.Features.ExpenseFeatures.AccountsReceivableFeatures
{
    public partial class AccountsReceivableListView : UserControl
    {
        public AccountsReceivableListView()
        {
            // Loads the XAML content; nothing from the markup exists before this runs.
            InitializeComponent();
        }
    }
}
