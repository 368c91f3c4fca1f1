/*
 * Reads the staff dropdown list from AppDbContext: non-deleted rows, ordered by StaffCode,
 * projected to StaffLookupResponseModel and wrapped in a successful Result. No paging or further
 * filter is applied.
 */
using Database.AppDbContextModels;
using Microsoft.EntityFrameworkCore;
using Shared;

namespace Domain.Features.StaffPayrollFeatures.StaffFeatures
{
    /// <summary>
    /// Service for filtered staff lookup
    /// </summary>
    public class StaffLookupService
        : IStaffLookupService
    {
        private readonly AppDbContext _context;

        public StaffLookupService(AppDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Get staff lookup
        /// </summary>
        public async Task<Result<List<StaffLookupResponseModel>>> GetStaffLookupAsync()
        {
            try
            {
                // EF Core turns the Where, OrderBy and Select into one query, so only the
                // projected columns are read. A null Name becomes an empty string, so DisplayText
                // never formats null. When no rows match, the result is an empty list that is
                // still reported as Success.
                var data = await _context.Staff
                    .Where(x => x.DelFg == false)
                    .OrderBy(x => x.StaffCode)
                    .Select(x => new StaffLookupResponseModel
                    {
                        Id = x.Id,
                        StaffCode = x.StaffCode,
                        Name = x.Name ?? string.Empty,
                        Position = x.Position,
                        Gender = x.Gender,
                        Dob = x.Dob,
                        Nrc = x.Nrc
                    })
                    .ToListAsync();

                return Result<List<StaffLookupResponseModel>>.Success(
                    data,
                    "Success"
                );
            }
            catch (Exception)
            {
                // The bare throw rethrows with the original stack trace, so failures reach the
                // caller as exceptions rather than as a failed Result.
                throw;
            }
        }
    }
}
