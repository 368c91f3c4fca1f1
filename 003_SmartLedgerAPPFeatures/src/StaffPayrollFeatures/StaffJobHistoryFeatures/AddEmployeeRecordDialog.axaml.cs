/*
 * Closes this dialog when its view model requests it, passing the view model's result out as the
 * dialog result.
 */
using System;
using Avalonia.Controls;
using SmartLedgerAPP.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;

public partial class AddEmployeeRecordDialog : Window
{
    public AddEmployeeRecordDialog()
    {
        InitializeComponent();

        // Subscribe to DataContext changes to wire up the RequestClose event
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        // Any other DataContext, including null, leaves the window without a close hook.
        if (DataContext is AddEmployeeRecordViewModel viewModel)
        {
            viewModel.RequestClose += (result) =>
            {
                // The result becomes the value returned to the ShowDialog caller.
                Close(result);
            };
        }
    }
}
