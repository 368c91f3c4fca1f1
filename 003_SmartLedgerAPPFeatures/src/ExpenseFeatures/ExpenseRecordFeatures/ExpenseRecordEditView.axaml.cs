/*
 * Avalonia window for an expense record form that gives its view model a way to close the window
 * whenever a form view model becomes its data context.
 */
using System;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.ExpenseFeatures.ExpenseRecordFeatures;

public partial class ExpenseRecordEditView : Window
{
    public ExpenseRecordEditView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (DataContext is ExpenseRecordFormViewModel viewModel)
        {
            // The ??= assignment keeps any CloseAction the view model already has instead of
            // replacing it.
            viewModel.CloseAction ??= () => Close();
        }
    }
}
