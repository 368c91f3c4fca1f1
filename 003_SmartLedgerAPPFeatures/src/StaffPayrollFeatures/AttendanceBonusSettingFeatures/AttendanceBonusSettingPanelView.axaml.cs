/*
 * Avalonia window code-behind whose controls and layout come from its paired AXAML markup.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;

public partial class AttendanceBonusSettingPanelView : Window
{
    public AttendanceBonusSettingPanelView()
    {
        // Must run first so the markup's controls exist before use.
        InitializeComponent();
    }
}
