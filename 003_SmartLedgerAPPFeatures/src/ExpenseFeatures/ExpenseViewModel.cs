/*
 * Hosts the expense section as three sub-tabs and activates whichever sub-tab becomes selected.
 * Each tab pairs a label, a factory for its list view model and an icon key.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SmartLedgerAPP.ViewModels;
using System.Collections.ObjectModel;
using SmartLedgerAPP.Features.Shell;

namespace SmartLedgerAPP.Features.ExpenseFeatures;

public partial class ExpenseViewModel : ViewModelBase
{
    public ObservableCollection<SubTabItem> SubTabs { get; }

    [ObservableProperty]
    private SubTabItem? _selectedSubTab;

    public ExpenseViewModel()
    {
        // Each entry gets a factory lambda rather than a built view model, so SubTabItem decides
        // when the list view model is created.
        SubTabs = new ObservableCollection<SubTabItem>
        {
            new SubTabItem("ရရန်ရှိ", () => new SmartLedgerAPP.Features.ExpenseFeatures.AccountsReceivableFeatures.AccountsReceivableListViewModel(), "IconPricing"),
            new SubTabItem("အသုံးစရိတ် အမျိုးအစား", () => new SmartLedgerAPP.Features.ExpenseFeatures.ExpenseTypeFeatures.ExpenseTypeListViewModel(), "IconCategory"),
            new SubTabItem("အသုံးစရိတ် မှတ်တမ်း", () => new SmartLedgerAPP.Features.ExpenseFeatures.ExpenseRecordFeatures.ExpenseRecordListViewModel(), "IconAdvancePayment")
        };

        // Setting the generated property instead of the field runs OnSelectedSubTabChanged, so the
        // first tab is activated during construction.
        SelectedSubTab = SubTabs[0];
    }

    partial void OnSelectedSubTabChanged(SubTabItem? value)
    {
        // Clearing the selection passes null, so nothing is activated.
        value?.Activate();
    }
}
