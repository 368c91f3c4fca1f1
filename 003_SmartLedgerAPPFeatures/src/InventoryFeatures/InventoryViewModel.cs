/*
 * Holds the inventory screen's five sub-tabs, each built from a label, a factory lambda for its
 * list view model and a key string, and tracks the selected one, calling its Activate whenever the
 * selection changes.
 */
using System.Collections.ObjectModel;
using SmartLedgerAPP.Features.InventoryFeatures.FinishedGoodsProductionFeatures;
using SmartLedgerAPP.Features.InventoryFeatures.ProductStockBalanceFeatures;
using SmartLedgerAPP.Features.InventoryFeatures.RawMaterialIssueFeatures;
using SmartLedgerAPP.Features.InventoryFeatures.RmAdjustmentFeatures;
using SmartLedgerAPP.Features.InventoryFeatures.RmStockBalanceFeatures;
using SmartLedgerAPP.Features.Shell;
using SmartLedgerAPP.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SmartLedgerAPP.Features.InventoryFeatures;

public partial class InventoryViewModel : ViewModelBase
{
    public ObservableCollection<SubTabItem> SubTabs { get; }

    public InventoryViewModel()
    {
        SubTabs = new ObservableCollection<SubTabItem>
        {
            new("ကုန်ကြမ်း ထုတ်ယူမှု", () => new RawMaterialIssueListViewModel(), "IconRmIssue"),
            new("ထုတ်ကုန် စာရင်း", () => new FinishedGoodsProductionListViewModel(), "IconProduct"),
            new("ကုန်ကြမ်း ညှိနှိုင်းခြင်း", () => new RmAdjustmentListViewModel(), "IconRmAdjustment"),
            new("လက်ကျန် ကုန်ကြမ်း စာရင်း", () => new RmStockBalanceListViewModel(), "IconStockBalance"),
            new("လက်ကျန် ထုတ်ကုန် စာရင်း", () => new ProductStockBalanceListViewModel(), "IconProductStockBalance"),
        };

        // Set through the generated property rather than the field, so the change hook fires and
        // the first tab activates during construction.
        SelectedSubTab = SubTabs[0];
    }

    [ObservableProperty]
    private SubTabItem _selectedSubTab;

    /// <summary>
    /// The generated hook runs only when the value actually changes, and a null selection skips
    /// Activate.
    /// </summary>
    partial void OnSelectedSubTabChanged(SubTabItem value) => value?.Activate();
}
