using Microsoft.EntityFrameworkCore;

namespace Domain.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;

public partial class StaffJobHistoryService
{
    /// <summary>
    /// Job histories with their staff and the staff's lowest-Id live emergency contact, as an
    /// unexecuted query. A null staffId means no filter by staff; rows of a deleted staff member
    /// are left out unless includeDeleted.
    /// </summary>
    private IQueryable<StaffJobHistoryResponseModel> GetQuery(bool includeDeleted, int? staffId)
    {
        // The inner join drops any history whose staff row is missing, and one includeDeleted flag
        // governs both histories and staff. A null staffId makes its filter always true. Rows come
        // newest start first with Id descending breaking ties, so rows sharing a start date keep a
        // fixed order across pages.
        return _context.StaffJobHistories
            .AsNoTracking()
            .Where(x => includeDeleted || !x.DelFg)
            .Where(x => staffId == null || x.StaffId == staffId)
            .Join(_context.Staff.Where(s => includeDeleted || !s.DelFg), h => h.StaffId, s => s.Id, (h, s) => new
            {
                History = h,
                Staff = s,
                Contact = _context.EmergencyContacts
                    .Where(c => c.StaffId == s.Id && !c.DelFg)
                    .OrderBy(c => c.Id)
                    .FirstOrDefault()
            })
            .OrderByDescending(x => x.History.EffectiveStartDate)
            .ThenByDescending(x => x.History.Id)
            .Select(x => new StaffJobHistoryResponseModel
            {
                Id = x.History.Id,
                StaffId = x.History.StaffId,
                StaffCode = x.Staff.StaffCode,
                StaffName = x.Staff.Name ?? string.Empty,
                StaffNrc = x.Staff.Nrc,
                StaffPhone = x.Staff.Phone,
                StaffAddress = x.Staff.Address,
                StaffJoinDate = x.Staff.JoinDate,
                EmergencyContactName = x.Contact != null ? x.Contact.ContactName : null,
                EmergencyContactPhone = x.Contact != null ? x.Contact.Phone : null,
                Position = x.History.Position,
                BaseSalary = x.History.BaseSalary,
                EffectiveStartDate = x.History.EffectiveStartDate,
                EffectiveEndDate = x.History.EffectiveEndDate,
                ChangeReason = x.History.ChangeReason,
                Remark = x.History.Remark,
                DelFg = x.History.DelFg,
                CreatedDate = x.History.CreatedDate,
                CreatedBy = x.History.CreatedBy,
                ModifiedDate = x.History.ModifiedDate,
                ModifiedBy = x.History.ModifiedBy
            });
    }
}
