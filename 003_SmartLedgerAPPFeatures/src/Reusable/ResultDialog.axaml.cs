/*
 * Avalonia window that lets an attached ResultDialogViewModel close it, returning the confirmed
 * value as the dialog result.
 */
using System;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.Reusable;

public partial class ResultDialog : Window
{
    public ResultDialog()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        // The ??= keeps any CloseAction already assigned.
        if (DataContext is ResultDialogViewModel vm)
            vm.CloseAction ??= confirmed => Close(confirmed);
    }
}
