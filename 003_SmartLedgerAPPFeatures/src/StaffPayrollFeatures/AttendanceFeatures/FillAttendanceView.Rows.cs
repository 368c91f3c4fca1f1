using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures
{
    public partial class FillAttendanceView : Window
    {
        /// <summary>
        /// The staff rows are built in code (AttendanceRowBuilder), with a build context whose
        /// parent is this window, so their cells find the converters of the window's resources.
        /// </summary>
        private void UseCodeBuiltRows()
        {
            var context = new CompiledAvaloniaXaml.StyleBuildContext.Context<FillAttendanceView>(
                null, new object[] { CompiledAvaloniaXaml.StyleBuildContext.Singleton },
                "avares://SmartLedgerAPP/StaffPayrollFeatures/AttendanceFeatures/FillAttendanceView.axaml")
            {
                RootObject = this
            };
            context.PushParent(this);
            RowsList.ItemTemplate = new FuncDataTemplate<FillAttendanceRowViewModel>(
                (_, _) => (Control)AttendanceRowBuilder.BuildRowContent(context));
        }
    }
}
