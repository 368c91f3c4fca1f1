/*
 * Request and response shapes for attendance bonus rules: the request carries the editable fields
 * and audit ids, and the response adds the stored audit columns and a Status computed by the
 * service.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;

public class AttendanceBonusSettingRequestModel
{
    public int Id { get; set; }

    /// <summary>
    /// Defaults to 1 when omitted; the service repeats this 0 to 31 check in ValidateRuleFields.
    /// </summary>
    [Range(0, 31, ErrorMessage = "လစဉ် ခွင့်ပြုချက်ပျက်ရက်သည် ၀ နှင့် ၃၁ ကြားရှိရပါမည်။")]
    public int AllowedAbsentDays { get; set; } = 1;

    /// <summary>
    /// A lower bound of 0.01 rejects zero and negative amounts wherever these annotations are
    /// evaluated.
    /// </summary>
    [Required(ErrorMessage = "ရက်မှန်ကြေးပမာဏ ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
    [Range(0.01, double.MaxValue, ErrorMessage = "ရက်မှန်ကြေးပမာဏသည် ၀ ထက် ကြီးရပါမည်။")]
    public decimal BonusAmount { get; set; }

    /// <summary>
    /// Any day of the month may be sent; the service moves it to the 1st before it compares or
    /// stores it.
    /// </summary>
    [Required(ErrorMessage = "စတင်အသက်ဝင်မည့်လ ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
    public DateOnly EffectiveMonth { get; set; }

    public string? Remark { get; set; }

    public int CreatedBy { get; set; }
    public int? ModifiedBy { get; set; }
}

public class AttendanceBonusSettingResponseModel
{
    public int Id { get; set; }
    public int AllowedAbsentDays { get; set; }
    public decimal BonusAmount { get; set; }
    public DateOnly EffectiveMonth { get; set; }
    /// <summary>
    /// The service sets this after mapping, by comparing the effective month with the current day.
    /// </summary>
    public AttendanceBonusRuleStatus Status { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
