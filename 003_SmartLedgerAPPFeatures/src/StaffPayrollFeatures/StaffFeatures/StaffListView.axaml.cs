/*
 * Staff list view that asks its view model to load data once the control is shown.
 */
using System;
using SmartLedgerAPP.Features.Reusable.DataList;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.StaffFeatures;

public partial class StaffListView : UserControl
{
    public StaffListView()
    {
        InitializeComponent();
        AttachedToVisualTree += async (_, _) =>
        {
            // Runs on every attach; other DataContext types load nothing.
            if (DataContext is StaffListViewModel vm)
            {
                await vm.LoadDataAsync();
            }
        };
    }
}
