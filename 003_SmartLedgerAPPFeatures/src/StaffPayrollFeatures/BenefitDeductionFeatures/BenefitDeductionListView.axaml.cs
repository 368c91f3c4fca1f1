/*
 * Code-behind for an Avalonia user control that adds no logic of its own.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.BenefitDeductionFeatures
{
    public partial class BenefitDeductionListView : UserControl
    {
        public BenefitDeductionListView()
        {
            // Builds the controls declared in the paired axaml markup.
            InitializeComponent();
        }
    }
}
