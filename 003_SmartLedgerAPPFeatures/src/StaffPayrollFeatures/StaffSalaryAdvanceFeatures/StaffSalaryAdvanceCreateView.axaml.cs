/*
 * Avalonia window whose form view model can close it and hand a result back to whoever opened it.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.StaffSalaryAdvanceFeatures;

public partial class StaffSalaryAdvanceCreateView : Window
{
	public StaffSalaryAdvanceCreateView()
	{
		InitializeComponent();

		Opened += (_, _) =>
		{
			// The DataContext is read once the window opens; if it is another type, CloseAction
			// stays unset.
			if (DataContext is StaffSalaryAdvanceFormViewModel viewModel)
			{
				viewModel.CloseAction = result => Close(result);
			}
		};
	}
}
