using Microsoft.EntityFrameworkCore;

namespace Domain.Features.StaffPayrollFeatures.StaffSalaryAdvanceFeatures;

public partial class StaffSalaryAdvanceService
{
    /// <summary>
    /// Advances with their staff and the staff's lowest-Id live emergency contact, as an
    /// unexecuted query. WorkflowStatus follows the balance: SETTLED once settled or nothing
    /// remains, REPAYING once part of it has been repaid, PENDING before any repayment.
    /// </summary>
    private IQueryable<StaffSalaryAdvanceResponseModel> GetQuery(bool includeDeleted)
    {
        // The inner join drops an advance whose staff row is missing, but it does not check the
        // staff's DelFg. No ordering is applied here. Status example: an advance of 100000 with
        // 100000 remaining is PENDING, with 40000 remaining is REPAYING, and with 0 remaining or
        // IsSettled is SETTLED. The Myanmar texts use the same three branches, so change both
        // together.
        return _context.StaffSalaryAdvances
            .AsNoTracking()
            .Where(x => includeDeleted || !x.DelFg)
            .Join(_context.Staff, a => a.StaffId, s => s.Id, (a, s) => new
            {
                Advance = a,
                Staff = s,
                Contact = _context.EmergencyContacts
                    .Where(c => c.StaffId == s.Id && !c.DelFg)
                    .OrderBy(c => c.Id)
                    .FirstOrDefault()
            })
            .Select(x => new StaffSalaryAdvanceResponseModel
            {
                Id = x.Advance.Id,
                StaffId = x.Advance.StaffId,
                StaffCode = x.Staff.StaffCode,
                StaffName = x.Staff.Name ?? string.Empty,
                StaffPosition = x.Staff.Position,
                StaffNrc = x.Staff.Nrc,
                StaffPhone = x.Staff.Phone,
                StaffAddress = x.Staff.Address,
                EmergencyContactName = x.Contact != null ? x.Contact.ContactName : null,
                EmergencyContactPhone = x.Contact != null ? x.Contact.Phone : null,
                AdvanceAmount = x.Advance.AdvanceAmount,
                AdvanceDate = x.Advance.AdvanceDate,
                MonthlyRepaymentAmount = x.Advance.MonthlyRepaymentAmount,
                RemainingAmount = x.Advance.RemainingAmount,
                IsSettled = x.Advance.IsSettled,
                Remark = x.Advance.Remark,
                WorkflowStatus = x.Advance.IsSettled || x.Advance.RemainingAmount <= 0
                    ? "SETTLED"
                    : x.Advance.RemainingAmount < x.Advance.AdvanceAmount ? "REPAYING" : "PENDING",
                WorkflowStatusMyanmar = x.Advance.IsSettled || x.Advance.RemainingAmount <= 0
                    ? "ရှင်းပြီး"
                    : x.Advance.RemainingAmount < x.Advance.AdvanceAmount ? "ဆပ်နေဆဲ" : "မဆပ်ရသေး",
                DelFg = x.Advance.DelFg,
                CreatedDate = x.Advance.CreatedDate,
                CreatedBy = x.Advance.CreatedBy,
                ModifiedDate = x.Advance.ModifiedDate,
                ModifiedBy = x.Advance.ModifiedBy
            });
    }
}
