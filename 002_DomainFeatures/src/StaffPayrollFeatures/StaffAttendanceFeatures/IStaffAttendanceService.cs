/*
 * Contract for staff attendance: a paged weekly grid, monthly payroll rows, batch marking and
 * per-staff detail. AttendanceStatus holds the two upper-case day states.
 */
using Shared;
using Shared.Models;

namespace Domain.Features.StaffPayrollFeatures.StaffAttendanceFeatures;

public static class AttendanceStatus
{
    public const string Present = "PRESENT";
    public const string Absent = "ABSENT";
}

public interface IStaffAttendanceService
{
    Task<Result<PagingResponse<StaffAttendanceGridRowResponseModel>>> GetWeeklyGridAsync(StaffAttendanceGridRequestModel request);

    Task<Result<List<StaffAttendanceMonthlyPayrollRowResponseModel>>> GetMonthlyPayrollAsync(StaffAttendanceMonthlyPayrollRequestModel request);

    /// <summary>
    /// Marks attendance for several entries in one request and returns a batch response model.
    /// </summary>
    Task<Result<StaffAttendanceMarkBatchResponseModel>> MarkAttendanceBatchAsync(StaffAttendanceMarkBatchRequestModel request);

    Task<Result<StaffAttendanceDetailResponseModel>> GetStaffDetailAsync(StaffAttendanceDetailRequestModel request);
}
