/*
 * Builds an unexecuted, untracked staff query that runs in two stages. The first stage pairs each
 * staff row with two correlated subqueries: its emergency contact and its current base salary. The
 * second stage flattens that pair into the response model. Because nothing is executed here,
 * callers' search, sort and paging are translated into SQL with the subqueries.
 */
using Microsoft.EntityFrameworkCore;

namespace Domain.Features.StaffPayrollFeatures.StaffFeatures
{
    public partial class StaffService
    {
        /// <summary>
        /// Staff projected to StaffResponseModel, unexecuted, so search/sort/paging run in the
        /// database. Emergency-contact fields come from the lowest-Id live contact; BaseSalary from
        /// the latest open job history.
        /// </summary>
        private IQueryable<StaffResponseModel> GetQuery(bool includeDeleted)
        {
            // The contact is the live contact with the lowest Id, so a staff member with none gets
            // null contact fields. The base salary is cast to decimal? so that no match yields
            // null rather than 0 inside the query, and it becomes 0 only after the ?? 0 below.
            // Among live histories with no end date, the latest start wins: with two open
            // histories, the one that started later gives BaseSalary. A null Name becomes an empty
            // string, while CreatedBy is passed through unchanged.
            return _context.Staff
                .AsNoTracking()
                .Where(x => includeDeleted || !x.DelFg)
                .Select(x => new
                {
                    Staff = x,
                    Contact = _context.EmergencyContacts
                        .Where(c => c.StaffId == x.Id && !c.DelFg)
                        .OrderBy(c => c.Id)
                        .FirstOrDefault(),
                    BaseSalary = _context.StaffJobHistories
                        .Where(h => h.StaffId == x.Id && !h.DelFg && h.EffectiveEndDate == null)
                        .OrderByDescending(h => h.EffectiveStartDate)
                        .Select(h => (decimal?)h.BaseSalary)
                        .FirstOrDefault()
                })
                .Select(x => new StaffResponseModel
                {
                    Id = x.Staff.Id,
                    StaffCode = x.Staff.StaffCode,
                    Name = x.Staff.Name ?? string.Empty,
                    Dob = x.Staff.Dob,
                    Gender = x.Staff.Gender,
                    Nrc = x.Staff.Nrc,
                    Position = x.Staff.Position,
                    JoinDate = x.Staff.JoinDate,
                    BaseSalary = x.BaseSalary ?? 0,
                    Remark = x.Staff.Remark,
                    Address = x.Staff.Address,
                    Phone = x.Staff.Phone,
                    EmergencyContactName = x.Contact != null ? x.Contact.ContactName : null,
                    EmergencyContactPhone = x.Contact != null ? x.Contact.Phone : null,
                    EmergencyContactRelationship = x.Contact != null ? x.Contact.Relationship : null,
                    EmergencyContactAddress = x.Contact != null ? x.Contact.Address : null,
                    DelFg = x.Staff.DelFg,
                    CreatedDate = x.Staff.CreatedDate,
                    CreatedBy = x.Staff.CreatedBy,
                    ModifiedDate = x.Staff.ModifiedDate,
                    ModifiedBy = x.Staff.ModifiedBy
                });
        }
    }
}
