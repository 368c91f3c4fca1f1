/*
 * Hosts the benefit deduction workspace window: it renders each deduction line through a
 * code-built row template, keeps the window in its normal state, and lets the view model close the
 * window.
 */
using System;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.BenefitDeductionFeatures;

public partial class BenefitDeductionWorkspaceView : Window
{
    public BenefitDeductionWorkspaceView()
    {
        InitializeComponent();
        // Each line row is built in code (BuildView, in BenefitDeductionWorkspaceView.LineRow.cs).
        LinesList.ItemTemplate = new Avalonia.Controls.Templates.FuncDataTemplate<
            Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures.StaffBenefitDeductionLineResponseModel>((_, _) => BuildView());

        WindowState = WindowState.Normal;
    }

    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);
        // Setting Normal again after opening overrides any window state applied after
        // construction.
        WindowState = WindowState.Normal;
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (DataContext is BenefitDeductionWorkspaceViewModel vm)
        {
            // ??= keeps a close action the view model already has.
            vm.CloseAction ??= () => Close();
        }
    }
}
