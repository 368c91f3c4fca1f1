namespace Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures
{
    /// <summary>
    /// Totals ရလဒ် Response Model
    /// </summary>
    public class StaffBenefitDeductionTotalsResponseModel
    {
        /// <summary>
        /// လစာတိုး (နေ့အလုပ်ခ) စုစုပေါင်း
        /// </summary>
        public decimal BenefitDailyTotal { get; set; }

        /// <summary>
        /// လစာတိုး (လစာငွေ) စုစုပေါင်း
        /// </summary>
        public decimal BenefitMonthlyTotal { get; set; }

        /// <summary>
        /// လစာဖြတ် (နေ့အလုပ်ခ) စုစုပေါင်း
        /// </summary>
        public decimal DeductionDailyTotal { get; set; }

        /// <summary>
        /// လစာဖြတ် (လစာငွေ) စုစုပေါင်း
        /// </summary>
        public decimal DeductionMonthlyTotal { get; set; }

        /// <summary>
        /// လစာတိုး + (- လစာဖြတ်) နေ့ရက် + လစာ
        /// </summary>
        public decimal NetTotal => (BenefitDailyTotal + BenefitMonthlyTotal) - (DeductionDailyTotal + DeductionMonthlyTotal);
    }

    /// <summary>
    /// လစာထုတ်ယူစဉ် တွက်ချက်ပုံ (Salary Calculation) အတွက် SP မှ Return ပြန်မည့် Response Model
    /// </summary>
    public class StaffBenefitDeductionSettleForPayrollResponseModel
    {
        /// <summary>
        /// Settle Table ရှိ Benefit (IsSettled=FALSE မှ TRUE သို့ ပြောင်းလဲသွားသော) ပမာဏ စုစုပေါင်း
        /// </summary>
        public decimal TotalBenefitsSettled { get; set; }

        /// <summary>
        /// Settle Table ရှိ Deduction (IsSettled=FALSE မှ TRUE သို့ ပြောင်းလဲသွားသော) ပမာဏ စုစုပေါင်း
        /// </summary>
        public decimal TotalDeductionsSettled { get; set; }
    }
}
