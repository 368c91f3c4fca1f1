using Avalonia.Controls;

namespace SmartLedgerAPP.Layout;

/// <summary>The shell's header; its DataContext is LoggedInShellViewModel.Header.</summary>
public partial class HeaderView : UserControl
{
    public HeaderView()
    {
        InitializeComponent();
    }
}
