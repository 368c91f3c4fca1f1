/*
 * Avalonia user control whose constructor loads its matching AXAML layout.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.UserProfileFeatures;

public partial class UserProfileView : UserControl
{
    public UserProfileView()
    {
        InitializeComponent();
    }
}
