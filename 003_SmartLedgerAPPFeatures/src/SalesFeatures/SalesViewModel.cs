/*
 * Keeps the sales section's sub-tabs and activates whichever one is selected. Each tab gets a
 * factory for its list view model, and the constructor picks the first tab so one is active from
 * the start.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using SmartLedgerAPP.Features.Shell;
using SmartLedgerAPP.ViewModels;
using SmartLedgerAPP.Features.InventoryFeatures.RmPurchaseFeatures;
using SmartLedgerAPP.Features.SalesFeatures.SaleInvoiceFeatures;
namespace SmartLedgerAPP.Features.SalesFeatures;

public partial class SalesViewModel : ViewModelBase
{
    public ObservableCollection<SubTabItem> SubTabs { get; } = new()
    {
            new SubTabItem(
                "ကုန်ကြမ်း အဝယ်",
                () => new RmPurchaseListViewModel(), 
                "IconRmPurchase" 
            ),
              new SubTabItem(
                "အရောင်း ပြေစာ",
                () => new SaleInvoiceListViewModel(), 
                "IconRmPurchase" 
            )
    };

    [ObservableProperty]
    private SubTabItem _selectedSubTab;

    /// <summary>
    /// The toolkit's generated SelectedSubTab setter calls this when the value changes; a null
    /// selection activates nothing.
    /// </summary>
    partial void OnSelectedSubTabChanged(SubTabItem value)
    {
        value?.Activate();
    }

    /// <summary>
    /// The assignment goes through the generated setter, so the first tab is activated here.
    /// </summary>
    public SalesViewModel()
    {
        // Set default
        SelectedSubTab = SubTabs[0];
    }
}
