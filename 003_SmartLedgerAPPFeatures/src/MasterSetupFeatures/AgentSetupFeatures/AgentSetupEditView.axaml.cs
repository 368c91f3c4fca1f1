/*
 * Window for the agent setup edit form; when an AgentSetupFormViewModel becomes its data context,
 * that view model gets a way to close it.
 */
using System;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.AgentSetupFeatures
{
    /// <summary>
    /// ကိုယ်စားလှယ် Setup ပြင်ဆင်ရန် View
    /// Popup Window ပုံစံဖြင့် ပြသရန်
    /// </summary>
    public partial class AgentSetupEditView : Window
    {
        public AgentSetupEditView()
        {
            InitializeComponent();
        }

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);

            if (DataContext is AgentSetupFormViewModel vm)
            {
                // The ??= assignment keeps any close action already set, and only a null one is
                // made to close this window.
                vm.CloseAction ??= () => Close();
            }
        }
    }
}
