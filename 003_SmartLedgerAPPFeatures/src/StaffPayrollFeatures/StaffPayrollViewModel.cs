using CommunityToolkit.Mvvm.ComponentModel;
using SmartLedgerAPP.Features.Shell;
using SmartLedgerAPP.ViewModels;
using System.Collections.ObjectModel;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures
{
    public partial class StaffPayrollViewModel : ViewModelBase
    {
        /// <summary>
        /// The toolkit generates SelectedSubTab from this field and calls OnSelectedSubTabChanged
        /// each time the value changes.
        /// </summary>
        [ObservableProperty]
        private SubTabItem _selectedSubTab;

        /// <summary>
        /// Set once in the constructor and never replaced, so a binding to it sees the same
        /// collection for the view model's lifetime.
        /// </summary>
        public ObservableCollection<SubTabItem> SubTabs { get; }

        public StaffPayrollViewModel()
        {
            // Each tab gets a factory rather than a built view model. List order is tab order.
            SubTabs = new ObservableCollection<SubTabItem>
            {
                new SubTabItem("ဝန်ထမ်းစာရင်း", () =>
                    new StaffFeatures.StaffListViewModel(), "IconNavStaffPayroll"),

                new SubTabItem("ဝန်ထမ်းမှတ်တမ်း", () =>
                    new StaffJobHistoryFeatures.StaffJobHistoryListViewModel(), "IconPosition"),

                new SubTabItem("လစာ စီမံခြင်း", () =>
                    new SalaryManagementFeatures.SalaryManagementListViewModel(), "IconPricing"),

                new SubTabItem("ဝန်ထမ်း တက်ရောက်မှု", () =>
                    new AttendanceFeatures.AttendanceListViewModel(), "IconCheckCircle"),

                new SubTabItem("အကျိုးခံစားခွင့်နှင့် ဖြတ်တောက်ခြင်း", () =>
                    new BenefitDeductionFeatures.BenefitDeductionListViewModel(), "IconExchangeRate"),

                new SubTabItem("ကြိုတင်ထုတ်ငွေ", () =>
                    new StaffSalaryAdvanceFeatures.StaffSalaryAdvanceListViewModel(), "IconAdvancePayment"),

                new SubTabItem("လစာ ထုတ်ပေးခြင်း", () =>
                    new SalaryPayoutFeatures.SalaryPayoutListViewModel(), "IconAccount")
            };
            // Assigning here runs OnSelectedSubTabChanged, so the first tab is activated during
            // construction.
            SelectedSubTab = SubTabs[0];
        }

        /// <summary>
        /// Null arrives when the selection is cleared. The ?. call then does nothing. Only the
        /// newly selected tab is touched here; the tab left behind gets no call.
        /// </summary>
        partial void OnSelectedSubTabChanged(SubTabItem? value)
        {
            value?.Activate();
        }
    }
}
