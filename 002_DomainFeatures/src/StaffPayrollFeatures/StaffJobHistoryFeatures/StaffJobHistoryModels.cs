/*
 * Defines the request and response shapes for staff job history. The write model carries
 * data-annotation rules that reject a missing staff, a non-positive salary and over-long text.
 * List models carry filters for paginated history and for staff summaries. The read models turn
 * stored dates and salary into current status and display text, some computed on the fly and some
 * filled in by whoever builds them.
 */
using System.Globalization;
using System.ComponentModel.DataAnnotations;
using Shared;

namespace Domain.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;

public class StaffJobHistoryRequestModel
{
    public int Id { get; set; }

    /// <summary>
    /// The lower bound of 1 makes the default StaffId of 0 fail validation, so a staff member must
    /// be chosen.
    /// </summary>
    [Range(1, int.MaxValue, ErrorMessage = "ဝန်ထမ်း ရွေးချယ်ရန် လိုအပ်ပါသည်")]
    public int StaffId { get; set; }

    /// <summary>
    /// The bounds are given as doubles but apply to a decimal value, so 0 and any negative salary
    /// are rejected and 0.01 is the smallest accepted value.
    /// </summary>
    [Range(0.01, double.MaxValue, ErrorMessage = "လစာသည် 0 ထက်ကြီးရမည်")]
    public decimal BaseSalary { get; set; }

    [Required(ErrorMessage = "စတင်သည့်ရက်စွဲ ထည့်သွင်းရန် လိုအပ်ပါသည်")]
    public DateOnly EffectiveStartDate { get; set; }
    /// <summary>
    /// Leaving this null marks an open-ended record, which the response model reports as current.
    /// </summary>
    public DateOnly? EffectiveEndDate { get; set; }

    /// <summary>
    /// There is no minimum length, so the empty default passes this check.
    /// </summary>
    [StringLength(100, ErrorMessage = "ရာထူးသည် စာလုံးရေ 100 ထက်မပိုရပါ။")]
    public string Position { get; set; } = string.Empty;

    [StringLength(255, ErrorMessage = "ပြောင်းလဲရသည့်အကြောင်းရင်းသည် စာလုံးရေ 255 ထက်မပိုရပါ။")]
    public string? ChangeReason { get; set; }

    public string? Remark { get; set; }
    public int CreatedBy { get; set; }
    public int? ModifiedBy { get; set; }
}

public class StaffJobHistoryStaffSummaryListRequestModel
{
    public string? SearchKeyword { get; set; }
}


public class StaffJobHistoryResponseModel
{
    public int Id { get; set; }
    public int StaffId { get; set; }
    public string StaffCode { get; set; } = string.Empty;
    public string StaffName { get; set; } = string.Empty;
    public string StaffNrc { get; set; } = string.Empty;
    public string? StaffPhone { get; set; }
    public string? StaffAddress { get; set; }
    public DateOnly StaffJoinDate { get; set; }
    public string? EmergencyContactName { get; set; }
    public string? EmergencyContactPhone { get; set; }
    public string Position { get; set; } = string.Empty;
    public decimal BaseSalary { get; set; }
    public DateOnly EffectiveStartDate { get; set; }
    public DateOnly? EffectiveEndDate { get; set; }
    public string? ChangeReason { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
    /// <summary>
    /// Falls back to CreatedDate for records that have never been modified.
    /// </summary>
    public DateTime LastModifiedDate => ModifiedDate ?? CreatedDate;
    public bool IsCurrent => EffectiveEndDate == null;
    /// <summary>
    /// Both ends are formatted as an abbreviated month and a four-digit year under the invariant
    /// culture, so month names stay the same whatever the server culture. A null end date is shown
    /// with a fixed label instead of a month.
    /// </summary>
    public string PeriodDisplay => $"{EffectiveStartDate.ToString("MMM yyyy", CultureInfo.InvariantCulture)} – {(EffectiveEndDate.HasValue ? EffectiveEndDate.Value.ToString("MMM yyyy", CultureInfo.InvariantCulture) : "ယခု")}";
    /// <summary>
    /// N0 uses the current culture with no decimal places, so 1250000 shows as "1,250,000 MMK"
    /// where commas group digits. A zero or negative salary shows a fixed label instead.
    /// </summary>
    public string SalaryDisplay => BaseSalary > 0 ? $"{BaseSalary:N0} MMK" : "လစာ မသတ်မှတ်ရသေး";
}

public class StaffJobHistoryListRequestModel
{
    /// <summary>
    /// Deleted rows are left out unless the caller sets this.
    /// </summary>
    public bool IncludeDeleted { get; set; } = false;
    public int? StaffId { get; set; }
    /// <summary>
    /// Initialized so that callers who omit paging still send a non-null setting.
    /// </summary>
    public PageSettingModel PageSetting { get; set; } = new();
}

public class StaffJobHistoryStaffSummaryResponseModel
{
    public int StaffId { get; set; }
    public string StaffCode { get; set; } = string.Empty;
    public string StaffName { get; set; } = string.Empty;
    public string Position { get; set; } = string.Empty;
    public string Gender { get; set; } = string.Empty;
    public DateOnly Dob { get; set; }
    public string DobDisplay { get; set; } = string.Empty;
    public string Nrc { get; set; } = string.Empty;
    /// <summary>
    /// Null when the staff member has no live job history.
    /// </summary>
    public decimal? BaseSalary { get; set; }
    /// <summary>
    /// This and the display strings below are plain settable properties, so whoever builds the
    /// summary must keep them consistent with BaseSalary and EffectiveStartDate.
    /// </summary>
    public bool IsSalarySet { get; set; }
    public string SalaryDisplay { get; set; } = string.Empty;
    public DateOnly? EffectiveStartDate { get; set; }
    public string EffectiveDateDisplay { get; set; } = string.Empty;
}
