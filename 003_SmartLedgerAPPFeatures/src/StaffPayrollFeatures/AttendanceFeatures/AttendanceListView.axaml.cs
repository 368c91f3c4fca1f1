using Avalonia.Controls;

using SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures
{
    public partial class AttendanceListView : UserControl
    {
        public AttendanceListView()
        {
            // Builds the layout (in code, see AttendanceListView.Layout.cs); it must run before any child control is used.
            InitializeComponent();
        }
    }
}
