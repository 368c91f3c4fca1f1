using Avalonia.Controls;

using SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures
{
    public partial class AttendanceListView : UserControl
    {
        public AttendanceListView()
        {
            // Loads the markup layout; it must run before any child control is used.
            InitializeComponent();
        }
    }
}
