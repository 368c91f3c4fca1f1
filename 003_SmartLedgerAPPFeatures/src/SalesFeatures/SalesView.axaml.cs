/*
 * Code-behind for the sales user control; it only loads its markup.
 */
using Avalonia.Controls;
using SmartLedgerAPP.Features.Shell;

namespace SmartLedgerAPP.Features.SalesFeatures;

public partial class SalesView : UserControl
{
    public SalesView()
    {
        InitializeComponent();
    }
}
