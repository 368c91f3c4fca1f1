/*
 * Avalonia user control that asks its view model to load data whenever the control is attached to
 * the visual tree.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;

public partial class StaffJobHistoryListView : UserControl
{
    public StaffJobHistoryListView()
    {
        InitializeComponent();

        this.AttachedToVisualTree += async (_, _) =>
        {
            // A DataContext of another type, or one set only after attaching, triggers no load.
            if (DataContext is StaffJobHistoryListViewModel viewModel)
            {
                await viewModel.LoadDataAsync();
            }
        };
    }
}
