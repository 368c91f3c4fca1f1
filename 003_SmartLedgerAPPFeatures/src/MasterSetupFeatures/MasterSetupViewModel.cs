/*
 * Builds the master-setup screen as a fixed list of sub-tabs, each carrying a label, a factory
 * that creates that tab's list view model, and an icon key. The constructor selects the first tab,
 * and every later change of selection calls Activate on the newly chosen tab.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SmartLedgerAPP.Features.Shell;
using SmartLedgerAPP.ViewModels;
using System.Collections.ObjectModel;

namespace SmartLedgerAPP.Features.MasterSetupFeatures
{
    public partial class MasterSetupViewModel : ViewModelBase
    {
        /// <summary>
        /// The toolkit generates a SelectedSubTab property from this field, and its setter runs
        /// OnSelectedSubTabChanged only when the value actually differs.
        /// </summary>
        [ObservableProperty]
        private SubTabItem _selectedSubTab;

        public ObservableCollection<SubTabItem> SubTabs { get; }

        public MasterSetupViewModel()
        {
            // Each tab receives a factory rather than a built view model, so when that view model
            // is created is left to SubTabItem.
            SubTabs = new ObservableCollection<SubTabItem>
            {
                new SubTabItem("ကုန်ပစ္စည်းအမျိုးအစားများ", () =>
                    new CategoryFeatures.CategoryListViewModel(), "IconCategory"),

                new SubTabItem("ကုန်ပစ္စည်းယူနစ်များ", () =>
                    new ProductUnitFeatures.ProductUnitListViewModel(), "IconProductUnit"),

                new SubTabItem("ကုန်ကြမ်း စာရင်း", () =>
                    new RawMaterialFeatures.RawMaterialListViewModel(), "IconRawMaterial"),

                new SubTabItem("ရေသန့်ထုတ်ကုန်စာရင်း", () =>
                    new PurifiedWaterProductFeatures.PurifiedWaterProductListViewModel(), "IconWaterProduct"),

                new SubTabItem("ကျေးရွာစာရင်း", () =>
                    new SmartLedgerAPP.Features.TownshipListFeatures.TownshipListListViewModel(), "IconTownship"),

                new SubTabItem("ဈေးနှုန်းသတ်မှတ်ချက်", () =>
                    new PricingTermFeatures.PricingTermListViewModel(), "IconPricing"),

                new SubTabItem("ငွေလဲနှုန်းသတ်မှတ်ချက်", () =>
                    new ExchangeRateFeatures.ExchangeRateListViewModel(), "IconExchangeRate"),

                new SubTabItem("ရာထူး သတ်မှတ်ချက်", () =>
                    new PositionFeatures.PositionMasterViewModel(), "IconPosition"),

                new SubTabItem("ပစ္စည်းပေးသွင်းသူများ", () =>
                    new SupplierFeatures.SupplierListViewModel(), "IconSupplier"),

                new SubTabItem("ကိုယ်စားလှယ် စာရင်း", () =>
                    new AgentSetupFeatures.AgentSetupListViewModel(),"IconSupplier")
            };
            // This assignment goes through the generated setter, so the first tab is activated
            // during construction.
            SelectedSubTab = SubTabs[0];
        }

        partial void OnSelectedSubTabChanged(SubTabItem? value)
        {
            // The null check means clearing the selection activates nothing.
            value?.Activate();
        }
    }
}
