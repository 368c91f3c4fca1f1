/*
 * Defines the request and response shapes for staff attendance: marking days in batches, a weekly
 * grid, a per-staff detail view and a monthly payroll summary with its absence rule and bonus.
 * Mark entries travel inside a batch wrapper, and the batch response holds one result per entry
 * plus success and failure counts. Grid rows, detail views and payroll rows share the same rule
 * and bonus fields, and the grid and detail views share the same day cell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Mapster;
using Shared;
using Shared.Models;

namespace Domain.Features.StaffPayrollFeatures.StaffAttendanceFeatures;

public class StaffAttendanceMarkRequestModel
{
    [Required(ErrorMessage = "ဝန်ထမ်း ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
    public int StaffId { get; set; }

    public int SupervisorId { get; set; }

    [Required(ErrorMessage = "ရက်စွဲ ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
    public DateOnly AttendanceDate { get; set; }

    [Required(ErrorMessage = "အခြေအနေ ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
    public string Status { get; set; } = "PRESENT";

    public string? Remark { get; set; }
}

public class StaffAttendanceMarkBatchRequestModel
{
    /// <summary>
    /// Starts as an empty list, so a body without Entries gives an empty batch rather than null.
    /// </summary>
    public List<StaffAttendanceMarkRequestModel> Entries { get; set; } = new();
}

public class StaffAttendanceMarkResultModel
{
    public int StaffId { get; set; }
    public DateOnly AttendanceDate { get; set; }
    public bool IsSuccess { get; set; }
    public string? Message { get; set; }
}

public class StaffAttendanceMarkBatchResponseModel
{
    /// <summary>
    /// These counts summarise Results. Each result is keyed by both StaffId and AttendanceDate
    /// because one batch may hold several days for the same staff member.
    /// </summary>
    public int SuccessCount { get; set; }
    public int FailureCount { get; set; }
    public List<StaffAttendanceMarkResultModel> Results { get; set; } = new();
}

public class StaffAttendanceGridRequestModel
{
    [Required]
    public DateOnly WeekStart { get; set; }

    [Required]
    public DateOnly WeekEnd { get; set; }

    /// <summary>
    /// The payroll month and year sit beside the week bounds. An omitted value stays 0, which falls
    /// outside both Range checks.
    /// </summary>
    [Range(1, 12)]
    public int PayrollMonth { get; set; }

    [Range(2000, 2100)]
    public int PayrollYear { get; set; }

    /// <summary>
    /// Starts as a new instance, so paging settings are not null when the body leaves them out.
    /// </summary>
    public PageSettingModel PageSetting { get; set; } = new();
}

public class StaffAttendanceDayCellResponseModel
{
    public DateOnly AttendanceDate { get; set; }
    /// <summary>
    /// Nullable, so a day cell can carry no status at all. IsBeforeJoin is a separate flag from the
    /// status.
    /// </summary>
    public string? Status { get; set; }
    public bool IsBeforeJoin { get; set; }
}

public class StaffAttendanceGridRowResponseModel
{
    public int StaffId { get; set; }
    public string StaffCode { get; set; } = string.Empty;
    public string StaffName { get; set; } = string.Empty;
    public int SupervisorId { get; set; }
    public string SupervisorName { get; set; } = string.Empty;
    public DateOnly JoinDate { get; set; }
    public bool IsPayrollPaid { get; set; }
    public List<StaffAttendanceDayCellResponseModel> Days { get; set; } = new();
    public int TotalPresentDays { get; set; }
    public int TotalAbsentDays { get; set; }
    /// <summary>
    /// The rule fields are nullable so a row can report that no rule applied. BonusAmount is not
    /// nullable and defaults to 0.
    /// </summary>
    public int? AppliedRuleId { get; set; }
    public DateOnly? AppliedRuleEffectiveMonth { get; set; }
    public int? AllowedAbsentDaysForMonth { get; set; }
    public decimal BonusAmount { get; set; }
}

public class StaffAttendanceDetailRequestModel
{
    [Required]
    public int StaffId { get; set; }

    [Range(1, 12)]
    public int PayrollMonth { get; set; }

    [Range(2000, 2100)]
    public int PayrollYear { get; set; }
}

public class StaffAttendanceDetailResponseModel
{
    public int StaffId { get; set; }
    public string StaffCode { get; set; } = string.Empty;
    public string StaffName { get; set; } = string.Empty;
    public DateOnly PeriodStart { get; set; }
    public DateOnly PeriodEnd { get; set; }
    public List<StaffAttendanceDayCellResponseModel> Days { get; set; } = new();
    public int TotalPresentDays { get; set; }
    public int TotalAbsentDays { get; set; }
    public int? AppliedRuleId { get; set; }
    public DateOnly? AppliedRuleEffectiveMonth { get; set; }
    public int? AllowedAbsentDays { get; set; }
    public decimal BonusAmount { get; set; }
    public bool BonusEarned { get; set; }
}

public class StaffAttendanceMonthlyPayrollRequestModel
{
    /// <summary>
    /// Year and Month play the role that PayrollYear and PayrollMonth play in the grid and detail
    /// requests, and they have the same ranges.
    /// </summary>
    [Range(2000, 2100)]
    public int Year { get; set; }

    [Range(1, 12)]
    public int Month { get; set; }
}

public class StaffAttendanceMonthlyPayrollRowResponseModel
{
    public int StaffId { get; set; }
    public string StaffCode { get; set; } = string.Empty;
    public string StaffName { get; set; } = string.Empty;
    public int TotalPresentDays { get; set; }
    public int TotalAbsentDays { get; set; }
    public int? AppliedRuleId { get; set; }
    public DateOnly? AppliedRuleEffectiveMonth { get; set; }
    public int? AllowedAbsentDays { get; set; }
    public decimal BonusAmount { get; set; }
    public bool BonusEarned { get; set; }
}
