/*
 * Notifies the shell view model only when this control's width crosses the 1280 threshold, not on
 * every resize.
 */
using Avalonia.Controls;
using CommunityToolkit.Mvvm.Input;
using SmartLedgerAPP.Layout;

namespace SmartLedgerAPP.Features.Shell;

public partial class LoggedInShellView : UserControl
{
    private const double AutoCollapseWidth = 1280d;
    private bool? _wasNarrow;

    public LoggedInShellView()
    {
        InitializeComponent();
        SizeChanged += OnSizeChanged;
    }

    private void OnSizeChanged(object? sender, SizeChangedEventArgs e)
    {
        var narrow = e.NewSize.Width < AutoCollapseWidth;

        if (_wasNarrow == narrow)
            return;

        if (DataContext is not LoggedInShellViewModel viewModel)
            return;

        // Set only once a view model exists, so without one the next resize retries; it starts
        // null, so the first size change always reports.
        _wasNarrow = narrow;
        viewModel.OnWindowNarrowChanged(narrow);
    }
}
