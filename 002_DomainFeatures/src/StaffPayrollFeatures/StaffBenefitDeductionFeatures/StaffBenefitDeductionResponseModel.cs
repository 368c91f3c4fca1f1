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

    /// <summary>
    /// One benefit or deduction line of a staff member (built by BuildLine).
    /// </summary>
    public class StaffBenefitDeductionLineResponseModel
    {
        public int Id { get; set; }
        public int StaffId { get; set; }
        public string StaffCode { get; set; } = string.Empty;
        public string StaffName { get; set; } = string.Empty;
        public string Position { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public string TypeDisplay { get; set; } = string.Empty;
        public string PayoutFrequency { get; set; } = string.Empty;
        public string ItemName { get; set; } = string.Empty;
        public decimal Amount { get; set; }
        public DateOnly EntryDate { get; set; }
        public string? TargetMonth { get; set; }
        public string DateDisplay { get; set; } = string.Empty;
        public bool IsSettled { get; set; }
        public string StatusDisplay { get; set; } = string.Empty;
        public string? Remark { get; set; }
        public int? PayrollId { get; set; }
    }

    /// <summary>
    /// Per-staff benefit and deduction totals with the unsettled remainder.
    /// </summary>
    public class StaffBenefitDeductionStaffSummaryResponseModel
    {
        public int StaffId { get; set; }
        public string StaffCode { get; set; } = string.Empty;
        public string StaffName { get; set; } = string.Empty;
        public string Position { get; set; } = string.Empty;
        public decimal TotalBenefits { get; set; }
        public decimal TotalDeductions { get; set; }
        public decimal RemainingAmount { get; set; }
        public string? SettlementMonthDisplay { get; set; }
    }
}
