/*
 * Window that, once opened, hands its view model a callback so the view model can close this
 * window.
 */
using System;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.ExpenseFeatures.ExpenseTypeFeatures;

public partial class ExpenseTypeDialogView : Window
{
    public ExpenseTypeDialogView()
    {
        InitializeComponent();
        Opened += OnOpened;
    }

    private void OnOpened(object? sender, EventArgs e)
    {
        // If DataContext is not this view model type at opening, CloseAction stays unset.
        if (DataContext is ExpenseTypeDialogViewModel vm)
            vm.CloseAction = () => Close();
    }
}
