/*
 * Window code-behind that, once a CategoryFormViewModel becomes its DataContext, gives it a
 * CloseAction that closes this window, keeping any action already set.
 */
using System;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.CategoryFeatures
{
    public partial class CategoryEditView : Window
    {
        public CategoryEditView()
        {
            InitializeComponent();
        }

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);

            if (DataContext is CategoryFormViewModel vm)
            {
                vm.CloseAction ??= () => Close();
            }
        }
    }
}
