using Domain.Features.StaffPayrollFeatures.StaffFeatures;
using Shared;

namespace Api.Tests;

/// <summary>
/// Staff set-up through the API for the staff and payroll tests.
/// </summary>
internal static class StaffPayrollApi
{
    /// <summary>
    /// Creates a staff member (salary from the join month) and returns it as GetAll lists it.
    /// </summary>
    public static async Task<StaffResponseModel> CreateStaffAsync(HttpClient client, DateOnly joinDate, decimal baseSalary)
    {
        var name = "Staff " + Guid.NewGuid().ToString("N")[..10];
        var created = await client.PostAsync<StaffResponseModel>("api/Staff/Create", new StaffRequestModel
        {
            Name = name, Dob = new DateOnly(1990, 5, 1), Gender = "Male", Nrc = "12/yagana(n)123456",
            Position = "Driver", JoinDate = joinDate, BaseSalary = baseSalary, Address = "Yangon",
            Phone = "+95 9 123 456 789", EmergencyContactName = "Daw Mya", EmergencyContactPhone = "09987654321",
            EmergencyContactRelationship = "Mother", EmergencyContactAddress = "Mandalay"
        });
        AssertSuccess(created);
        var all = await client.PostAsync<List<StaffResponseModel>>("api/Staff/GetAll", new object());
        return Assert.Single(all.Result!.Data!, s => s.Name == name);
    }

    /// <summary>A random far-off year, so month-wide rows (bonus rules, payrolls) never meet another run's.</summary>
    public static int RandomYear() => Random.Shared.Next(3000, 9000);

    public static void AssertSuccess<T>(ApiReply<T> reply) => Assert.True(reply.Result?.IsSuccess == true, reply.ToString());
}
