/*
 * Defines the data shapes for staff salary advances: the create/update request with its validation
 * ranges, a detailed response that adds staff and workflow fields, a per-staff totals summary, and
 * a paging request. It also defines the request and result of a monthly payroll deduction and a
 * request that changes only the monthly repayment amount. The validation attributes carry their
 * own user-facing messages, which are reported when model validation runs against these types.
 */
using Shared;
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.StaffPayrollFeatures.StaffSalaryAdvanceFeatures;

// Request Model
public class StaffSalaryAdvanceRequestModel
{
    public int Id { get; set; }
    
    /// <summary>
    /// A StaffId of 0 or less fails validation, so a staff member must be chosen.
    /// </summary>
    [Range(1, int.MaxValue, ErrorMessage = "ဝန်ထမ်း ရွေးချယ်ရန် လိုအပ်ပါသည်")]
    public int StaffId { get; set; }
    
    /// <summary>
    /// The lower bound of 0.01 rejects zero and negative advance amounts.
    /// </summary>
    [Range(0.01, double.MaxValue, ErrorMessage = "ကြိုတင် ထုတ်ယူငွေသည် 0 ထက်ကြီးရမည်")]
    public decimal AdvanceAmount { get; set; }
    
    [Required(ErrorMessage = "ထုတ်ယူသည့် လ ထည့်သွင်းရန် လိုအပ်ပါသည်")]
    public DateOnly AdvanceDate { get; set; }
    
    /// <summary>
    /// Zero is allowed here, unlike AdvanceAmount; only negative values fail.
    /// </summary>
    [Range(0, double.MaxValue, ErrorMessage = "လစဉ်ဆပ်ရမည့်ငွေသည် အနုတ်မဖြစ်ရပါ။")]
    public decimal MonthlyRepaymentAmount { get; set; }
    
    [Range(0, double.MaxValue, ErrorMessage = "ကျန်ငွေသည် အနုတ်မဖြစ်ရပါ။")]
    public decimal RemainingAmount { get; set; }

    /// <summary>
    /// Repayment months must fall between 0 and 120 inclusive, so 121 fails validation.
    /// </summary>
    [Range(0, 120, ErrorMessage = "ဆပ်ရမည့်လ အရေအတွက် မမှန်ပါ။")]
    public int RepaymentMonths { get; set; }
    
    public bool IsSettled { get; set; }
    
    public string? Remark { get; set; }
    
    public int CreatedBy { get; set; }
    public int? ModifiedBy { get; set; }
}

// Response Model
public class StaffSalaryAdvanceResponseModel
{
    public int Id { get; set; }
    public int StaffId { get; set; }
    public string StaffCode { get; set; } = string.Empty;
    public string StaffName { get; set; } = string.Empty;
    public string StaffPosition { get; set; } = string.Empty;
    public string StaffNrc { get; set; } = string.Empty;
    public string? StaffPhone { get; set; }
    public string? StaffAddress { get; set; }
    public string? EmergencyContactName { get; set; }
    public string? EmergencyContactPhone { get; set; }
    public decimal AdvanceAmount { get; set; }
    public DateOnly AdvanceDate { get; set; }
    public decimal MonthlyRepaymentAmount { get; set; }
    public decimal RemainingAmount { get; set; }
    public bool IsSettled { get; set; }
    public string? Remark { get; set; }
    public string WorkflowStatus { get; set; } = string.Empty;
    public string WorkflowStatusMyanmar { get; set; } = string.Empty;
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}

public class StaffSalaryAdvanceSummaryResponseModel
{
    public int StaffId { get; set; }
    public string StaffCode { get; set; } = string.Empty;
    public string StaffName { get; set; } = string.Empty;
    public string PositionName { get; set; } = string.Empty;
    public string NrcNo { get; set; } = string.Empty;
    public decimal TotalAdvanceAmount { get; set; }
    public decimal TotalMonthlyRepaymentAmount { get; set; }
    public decimal TotalRemainingBalance { get; set; }
}

public class StaffSalaryAdvanceListRequestModel
{
    /// <summary>
    /// Starts as a fresh PageSettingModel, so the property is not null when the payload omits it;
    /// IncludeDeleted defaults to false.
    /// </summary>
    public PageSettingModel PageSetting { get; set; } = new();
    public bool IncludeDeleted { get; set; }
}

/// <summary>
/// Result shape for one deduction, carrying the staff, payroll and advance ids alongside salary,
/// deduction and balance amounts.
/// </summary>
public class StaffAdvanceDeductionResponseModel
{
    public int StaffId { get; set; }
    public int PayrollId { get; set; }
    public int AdvanceId { get; set; }
    public decimal GrossSalary { get; set; }
    public decimal OtherDeductions { get; set; }
    public decimal ActualDeduction { get; set; }
    public decimal NetSalary { get; set; }
    public decimal NewRemainingBalance { get; set; }
    public bool IsFullySettled { get; set; }
}

/// <summary>
/// Sent to ProcessMonthlyAdvanceDeduction, where the controller passes both ids to the service
/// unchanged.
/// </summary>
public class StaffAdvanceDeductionRequestModel
{
    public int EmployeeId { get; set; }
    public int PayrollMonthId { get; set; }
}

public class StaffSalaryAdvanceRepaymentUpdateRequestModel
{
    /// <summary>
    /// An Id of 0 or below fails validation, so a positive record id must be supplied.
    /// </summary>
    [Range(1, int.MaxValue, ErrorMessage = "ကြိုတင်ထုတ်ငွေ အမှတ်စဉ် မတွေ့ပါ။")]
    public int Id { get; set; }

    /// <summary>
    /// Unlike the create/update request, a zero monthly repayment is rejected here because the
    /// minimum is 0.01.
    /// </summary>
    [Range(0.01, double.MaxValue, ErrorMessage = "လစဉ်ဆပ်ရမည့်ငွေသည် 0 ထက်ကြီးရမည်။")]
    public decimal MonthlyRepaymentAmount { get; set; }
}
