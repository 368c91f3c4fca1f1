using System.ComponentModel.DataAnnotations;
using Shared.Base;

namespace Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures
{
    /// <summary>
    /// Create/Update တွင် အသုံးပြုမည့် Request Model
    /// </summary>
    public class StaffBenefitDeductionRequestModel
    {
        /// <summary>
        /// Zero on Create; on Update it must name the existing entry.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// ဝန်ထမ်း Id (Manual Virtual Foreign)
        /// </summary>
        [Required]
        public int StaffId { get; set; }

        /// <summary>
        /// BENEFIT သို့မဟုတ် DEDUCTION
        /// </summary>
        [Required(ErrorMessage = "အမျိုးအစား ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
        public string Type { get; set; } = "BENEFIT";

        /// <summary>
        /// ပမာဏ (> 0 ဖြစ်ရပါမည်)
        /// </summary>
        [Range(0.01, double.MaxValue, ErrorMessage = "ပမာဏသည် ၀ ထက် ကြီးရပါမည်။")]
        public decimal Amount { get; set; }

        /// <summary>
        /// ရက် (EntryDate)
        /// </summary>
        public DateOnly EntryDate { get; set; }

        /// <summary>
        /// လအတွက် (Yearly/Monthly အတွက်)
        /// </summary>
        [MaxLength(20)]
        public string? TargetMonth { get; set; }

        /// <summary>
        /// ရှင်းတမ်း အမျိုးအစား (DAILY_CLEARING / MONTHLY_DEDUCTION)
        /// </summary>
        [Required(ErrorMessage = "ရှင်းတမ်း အမျိုးအစား ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
        public string PayoutFrequency { get; set; } = "DAILY_CLEARING";

        /// <summary>
        /// အမည်
        /// </summary>
        [Required(ErrorMessage = "အမည် ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
        [MaxLength(150)]
        public string ItemName { get; set; } = string.Empty;

        /// <summary>
        /// စာရင်းရှင်းပြီး မရှင်းရသေးသော Flag
        /// </summary>
        public bool IsSettled { get; set; }

        /// <summary>
        /// မှတ်ချက်
        /// </summary>
        public string? Remark { get; set; }

        /// <summary>
        /// Who created or changed the entry comes from the body, not from the controller.
        /// </summary>
        public int CreatedBy { get; set; }
        public int? ModifiedBy { get; set; }
    }

    /// <summary>
    /// Line ကို ရယူပါ Request Model (Filtering & Search)
    /// </summary>
    public class StaffBenefitDeductionLineListRequestModel
    {
        /// <summary>
        /// ဝန်ထမ်း Id
        /// </summary>
        public int StaffId { get; set; }

        /// <summary>
        /// Filter ထုတ်ရန် (DAILY_CLEARING / MONTHLY_DEDUCTION)
        /// </summary>
        public string? PayoutFrequency { get; set; }

        /// <summary>
        /// အမည် ရှာဖွေရန် Keyword
        /// </summary>
        public string? SearchKeyword { get; set; }
    }

    /// <summary>
    /// Staff Summary ရယူရန် Request Model (Grid အပြင်ဘက် Cascading List အတွက်)
    /// </summary>
    public class StaffBenefitDeductionStaffSummaryListRequestModel
    {
        /// <summary>
        /// ဝန်ထမ်းအမည် နှင့် ကုဒ် ရှာဖွေရန် Keyword
        /// </summary>
        public string? SearchKeyword { get; set; }
    }

    /// <summary>
    /// Totals ရယူရန် Request Model
    /// </summary>
    public class StaffBenefitDeductionTotalsRequestModel
    {
        /// <summary>
        /// ဝန်ထမ်း Id
        /// </summary>
        public int StaffId { get; set; }
    }

    /// <summary>
    /// Settle (စာရင်းရှင်း) လုပ်ရန် Request Model
    /// </summary>
    public class StaffBenefitDeductionSettleRequestModel
    {
        /// <summary>
        /// ဝန်ထမ်း Id
        /// </summary>
        public int StaffId { get; set; }

        /// <summary>
        /// Records who settled; it is nullable, so a request may leave it out.
        /// </summary>
        public int? ModifiedBy { get; set; }
    }

    /// <summary>
    /// Delete လုပ်ရန် Request Model
    /// </summary>
    public class StaffBenefitDeductionDeleteRequestModel
    {
        /// <summary>
        /// Line Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Combined Grid မှ Delete လုပ်ရာတွင် BENEFIT/DEDUCTION ဆက်ချိတ်တောင်းဆိုရန်
        /// </summary>
        public string Type { get; set; } = "BENEFIT";
    }
}
