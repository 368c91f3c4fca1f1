/*
 * Avalonia dialog window that, once opened, gives an AccountsReceivableDialogViewModel data
 * context its Close method so the view model can dismiss it.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.ExpenseFeatures.AccountsReceivableFeatures;

public partial class AccountsReceivableDialogView : Window
{
    public AccountsReceivableDialogView()
    {
        InitializeComponent();

        // Checked on Opened rather than in the constructor, so a DataContext assigned after
        // construction is still seen; any other type is ignored.
        Opened += (_, _) =>
        {
            if (DataContext is AccountsReceivableDialogViewModel viewModel)
            {
                viewModel.CloseAction = Close;
            }
        };
    }
}
