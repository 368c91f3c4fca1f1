using System;
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.TownshipListFeatures;

public partial class TownshipListEditView : Window
{
    public TownshipListEditView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (DataContext is TownshipListFormViewModel vm)
        {
            // Keeps a CloseAction that is already set; otherwise the view model closes this
            // window.
            vm.CloseAction ??= () => Close();
        }
    }
}
