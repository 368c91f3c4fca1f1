/*
 * Window for the expense record form that lets an ExpenseRecordFormViewModel close it once that
 * view model becomes its data context.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using SmartLedgerAPP.Helpers;
using System;

namespace SmartLedgerAPP.Features.ExpenseFeatures.ExpenseRecordFeatures;

public partial class ExpenseRecordCreateView : Window
{
    public ExpenseRecordCreateView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (DataContext is ExpenseRecordFormViewModel vm)
        {
            // ??= keeps any CloseAction already set, so this window's Close is assigned only when
            // none exists.
            vm.CloseAction ??= () => Close();
        }
    }
}
