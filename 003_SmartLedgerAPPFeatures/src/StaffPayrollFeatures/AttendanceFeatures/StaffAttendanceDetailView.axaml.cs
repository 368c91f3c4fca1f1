/*
 * Window that lets its attendance detail view model close it by giving the model a close callback
 * when such a model becomes its data context.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures
{
    public partial class StaffAttendanceDetailView : Window
    {
        public StaffAttendanceDetailView()
        {
            InitializeComponent();
        }

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);
            if (DataContext is StaffAttendanceDetailViewModel vm)
            {
                // Set only when empty, so a callback the model already holds is kept.
                vm.CloseAction ??= () => { Close(); };
            }
        }
    }
}
