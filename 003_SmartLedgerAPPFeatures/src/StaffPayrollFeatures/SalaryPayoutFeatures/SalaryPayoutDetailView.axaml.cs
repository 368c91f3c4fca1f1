using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using System.Diagnostics.CodeAnalysis;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.SalaryPayoutFeatures;

public partial class SalaryPayoutDetailView : Window
{
    public SalaryPayoutDetailView()
    {
        InitializeComponent();
    }

    private void OnCloseClick(object? sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Passing false skips AvaloniaXamlLoader.Load, so the window gets none of its XAML-declared
    /// layout.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
            AvaloniaXamlLoader.Load(this);
    }
}
