using Shared;

namespace Domain.Features.StaffPayrollFeatures.SalaryPayoutFeatures;

/// <summary>
/// Per-staff payout list of one month. A null PageSetting falls back to the defaults.
/// </summary>
public class SalaryPayoutListRequestModel
{
    public int Year { get; set; }
    public int Month { get; set; }
    public PageSettingModel? PageSetting { get; set; }
}

/// <summary>
/// One month for all staff (CalculateAll).
/// </summary>
public class SalaryPayoutMonthRequestModel
{
    public int Year { get; set; }
    public int Month { get; set; }
}

/// <summary>
/// One staff member's payout of one month (GetDetail, Calculate, PayOut).
/// </summary>
public class SalaryPayoutStaffRequestModel
{
    public int StaffId { get; set; }
    public int Year { get; set; }
    public int Month { get; set; }
}
