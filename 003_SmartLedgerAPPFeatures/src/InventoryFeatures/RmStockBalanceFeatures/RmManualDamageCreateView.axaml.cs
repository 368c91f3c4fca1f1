/*
 * Avalonia window that, when its data context is a RmManualDamageFormViewModel, lets that view
 * model close the window through its CloseAction.
 */
using Avalonia.Controls;
using System;

namespace SmartLedgerAPP.Features.InventoryFeatures.RmStockBalanceFeatures
{
    public partial class RmManualDamageCreateView : Window
    {
        public RmManualDamageCreateView()
        {
            InitializeComponent();
        }

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);
            if (DataContext is RmManualDamageFormViewModel vm)
            {
                // The ??= keeps any CloseAction already assigned, so only an unset action is
                // pointed at this window's Close.
                vm.CloseAction ??= () => Close();
            }
        }
    }
}
