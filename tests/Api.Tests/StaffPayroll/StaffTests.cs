/*
 * Drives the staff payroll endpoints over HTTP as one signed-in user and checks what the server
 * stores and derives. This covers normalised NRC and phone values, job-history periods that open
 * and close by month, corrections that update the staff record, and salary advances limited by
 * salary and by the balance still owed. Each test creates its own staff through CreateStaffAsync
 * and finds its rows again by that staff's id or generated code. Deletions are checked from both
 * sides: rows vanish from normal reads, deleted job history still shows with IncludeDeleted, and
 * an advance still owed blocks staff deletion.
 */
using System.Net;
using Domain.Features.StaffPayrollFeatures.StaffFeatures;
using Domain.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;
using Domain.Features.StaffPayrollFeatures.StaffSalaryAdvanceFeatures;
using Shared;
using Shared.Models;
using static Api.Tests.StaffPayrollApi;

namespace Api.Tests;

/// <summary>
/// Staff master, lookup, job/salary history and salary advances through the running API.
/// </summary>
[Collection("api")]
public class StaffTests(ApiFixture fixture)
{
    /// <summary>
    /// Static, so every test in the class shares one user; the first ClientAsync call creates and
    /// signs it in, and later calls reuse its client.
    /// </summary>
    private static SignedInUser? _user;
    private async Task<HttpClient> ClientAsync() => (_user ??= await fixture.CreateUserAndSignInAsync()).Client;

    [Fact]
    public async Task Staff_create_normalises_and_keeps_the_emergency_contact_through_update_and_delete()
    {
        var client = await ClientAsync();
        // Join date and base salary vary per test; the NRC, phone and emergency contact asserted
        // below are the values the server returns for the helper's staff.
        var staff = await CreateStaffAsync(client, new DateOnly(2024, 3, 17), 300_000m);
        Assert.StartsWith("ST", staff.StaffCode);
        Assert.Equal(("12/YAGANA(N)123456", "09123456789", "Daw Mya", 300_000m),
            (staff.Nrc, staff.Phone, staff.EmergencyContactName, staff.BaseSalary));

        // Every field is copied from the created staff except the emergency contact, and StaffCode
        // is not sent, so the read-back below also shows the code survives an update that omits
        // it.
        var request = new StaffRequestModel
        {
            Id = staff.Id, Name = staff.Name, Dob = staff.Dob, Gender = staff.Gender, Nrc = staff.Nrc,
            Position = staff.Position, JoinDate = staff.JoinDate, Address = staff.Address, Phone = staff.Phone,
            EmergencyContactName = "U Ba", EmergencyContactPhone = "959111222333",
            EmergencyContactRelationship = "Father", EmergencyContactAddress = "Bago"
        };
        AssertSuccess(await client.PostAsync<StaffResponseModel>("api/Staff/Update", request));
        var updated = (await client.PostAsync<StaffResponseModel>("api/Staff/GetById", staff.Id)).Result!.Data!;
        // The emergency phone sent as 959111222333 comes back as 09111222333, so the server
        // rewrites the 959 prefix into the local 09 form.
        Assert.Equal(("U Ba", "09111222333", staff.StaffCode), (updated.EmergencyContactName, updated.EmergencyContactPhone, updated.StaffCode));

        var page = await client.PostAsync<PagingResponse<StaffResponseModel>>("api/Staff/getAllPaginated",
            new StaffListRequestModel { PageSetting = new PageSettingModel { SearchValue = staff.StaffCode } });
        // Searching by the generated code must return exactly this staff and no other row.
        Assert.Equal(staff.Id, Assert.Single(page.Result!.Data!.DataList).Id);

        AssertSuccess(await client.PostAsync<StaffResponseModel>("api/Staff/Delete", staff.Id));
        // After deletion the staff is NotFound by id. Its job history disappears from both the
        // paged and the full list, yet one row returns when IncludeDeleted is set, so the history
        // is marked deleted rather than removed.
        Assert.Equal(EnumRespType.NotFound, (await client.PostAsync<StaffResponseModel>("api/Staff/GetById", staff.Id)).Result!.Type);
        var histories = new StaffJobHistoryListRequestModel { StaffId = staff.Id };
        Assert.Empty((await client.PostAsync<PagingResponse<StaffJobHistoryResponseModel>>("api/StaffJobHistory/getAllPaginated", histories)).Result!.Data!.DataList);
        Assert.DoesNotContain((await client.PostAsync<List<StaffJobHistoryResponseModel>>("api/StaffJobHistory/GetAll", new object())).Result!.Data!, h => h.StaffId == staff.Id);
        histories.IncludeDeleted = true;
        Assert.Single((await client.PostAsync<PagingResponse<StaffJobHistoryResponseModel>>("api/StaffJobHistory/getAllPaginated", histories)).Result!.Data!.DataList);
    }

    [Fact]
    public async Task Staff_with_a_malformed_nrc_or_phone_is_refused()
    {
        var client = await ClientAsync();
        var request = new StaffRequestModel
        {
            Name = "Bad", Dob = new DateOnly(1990, 1, 1), Gender = "Male", Nrc = "12-YAGANA-123", Position = "Driver",
            JoinDate = new DateOnly(2024, 1, 1), Address = "Yangon", Phone = "09123456789", EmergencyContactName = "X",
            EmergencyContactPhone = "09123456789", EmergencyContactRelationship = "X", EmergencyContactAddress = "X"
        };
        // The NRC lacks the slash-and-parentheses form of the valid value used elsewhere, so
        // create is refused.
        Assert.Equal(EnumRespType.ValidationError, (await client.PostAsync<StaffResponseModel>("api/Staff/Create", request)).Result!.Type);
        // With the NRC made valid, the five-digit phone alone must now cause the refusal, so each
        // check is shown to act on its own.
        request.Nrc = "12/YAGANA(N)123456";
        request.Phone = "12345";
        Assert.Equal(EnumRespType.ValidationError, (await client.PostAsync<StaffResponseModel>("api/Staff/Create", request)).Result!.Type);
    }

    [Fact]
    public async Task Staff_lookup_lists_live_staff()
    {
        var client = await ClientAsync();
        var staff = await CreateStaffAsync(client, new DateOnly(2024, 1, 1), 200_000m);
        var lookup = await client.PostAsync<List<StaffLookupResponseModel>>("api/StaffLookup/lookup", new object());
        // Assert.Single with a predicate fails if the new staff is missing or listed twice; staff
        // made by other tests may also be in the list.
        Assert.Equal(staff.Name, Assert.Single(lookup.Result!.Data!, x => x.Id == staff.Id).Name);
    }

    [Fact]
    public async Task Job_history_change_closes_the_previous_period_and_can_be_corrected_and_deleted()
    {
        var client = await ClientAsync();
        // Joined on the 10th; the first history period below starts on 1 January, so the server
        // moves a period's start to the first of its month.
        var staff = await CreateStaffAsync(client, new DateOnly(2024, 1, 10), 300_000m);
        var change = new StaffJobHistoryRequestModel
        {
            StaffId = staff.Id, BaseSalary = 350_000m, EffectiveStartDate = new DateOnly(2024, 6, 20), Position = "Supervisor"
        };
        // Sent as 20 June; the listing below shows this change stored from 1 June.
        AssertSuccess(await client.PostAsync<StaffJobHistoryResponseModel>("api/StaffJobHistory/Create", change));
        // A second change in the same month, even given as the 1st, is refused, so only one period
        // can start in a month.
        change.EffectiveStartDate = new DateOnly(2024, 6, 1);
        Assert.Equal(EnumRespType.ValidationError,
            (await client.PostAsync<StaffJobHistoryResponseModel>("api/StaffJobHistory/Create", change)).Result!.Type);

        var histories = (await client.PostAsync<PagingResponse<StaffJobHistoryResponseModel>>("api/StaffJobHistory/getAllPaginated",
            new StaffJobHistoryListRequestModel { StaffId = staff.Id })).Result!.Data!.DataList;
        // Two periods: the one opened with the staff and the June change.
        Assert.Equal(2, histories.Count);
        var first = Assert.Single(histories, h => h.EffectiveStartDate == new DateOnly(2024, 1, 1));
        var current = Assert.Single(histories, h => h.EffectiveStartDate == new DateOnly(2024, 6, 1));
        // The earlier period closes on 31 May, the day before the new one starts. The new period
        // stays open with a null end and carries the staff's emergency contact.
        Assert.Equal((new DateOnly(2024, 5, 31), (DateOnly?)null, "Daw Mya"), (first.EffectiveEndDate, current.EffectiveEndDate, current.EmergencyContactName));

        // Correct edits the current period in place rather than opening another: the summary still
        // starts on 1 June but shows 360000, and the staff record's position follows the
        // correction.
        AssertSuccess(await client.PostAsync<StaffJobHistoryResponseModel>("api/StaffJobHistory/Correct",
            new StaffJobHistoryRequestModel { Id = current.Id, StaffId = staff.Id, BaseSalary = 360_000m, Position = "Supervisor" }));
        var summaries = await client.PostAsync<List<StaffJobHistoryStaffSummaryResponseModel>>("api/StaffJobHistory/GetStaffSummaries",
            new StaffJobHistoryStaffSummaryListRequestModel { SearchKeyword = staff.StaffCode });
        var summary = Assert.Single(summaries.Result!.Data!);
        Assert.Equal((360_000m, "Supervisor", new DateOnly(2024, 6, 1)), (summary.BaseSalary, summary.Position, summary.EffectiveStartDate));
        Assert.Equal("Supervisor", (await client.PostAsync<StaffResponseModel>("api/Staff/GetById", staff.Id)).Result!.Data!.Position);

        // Deleting the closed first period succeeds, after which it is NotFound by id.
        AssertSuccess(await client.PostAsync<StaffJobHistoryResponseModel>("api/StaffJobHistory/Delete", first.Id));
        Assert.Equal(EnumRespType.NotFound,
            (await client.PostAsync<StaffJobHistoryResponseModel>("api/StaffJobHistory/GetById", first.Id)).Result!.Type);
    }

    [Fact]
    public async Task Salary_advance_follows_the_salary_limits_and_blocks_staff_deletion_while_owed()
    {
        var client = await ClientAsync();
        // With a 400000 base salary, 250000 is refused and 120000 accepted, so the advance limit
        // for this salary lies between the two.
        var staff = await CreateStaffAsync(client, new DateOnly(2024, 1, 1), 400_000m);
        var advance = new StaffSalaryAdvanceRequestModel
        {
            StaffId = staff.Id, AdvanceAmount = 250_000m, AdvanceDate = new DateOnly(2024, 4, 1), RepaymentMonths = 4
        };
        Assert.Equal(EnumRespType.ValidationError,
            (await client.PostAsync<StaffSalaryAdvanceResponseModel>("api/StaffSalaryAdvance/Create", advance)).Result!.Type);
        advance.AdvanceAmount = 120_000m;
        AssertSuccess(await client.PostAsync<StaffSalaryAdvanceResponseModel>("api/StaffSalaryAdvance/Create", advance));

        var saved = Assert.Single((await client.PostAsync<List<StaffSalaryAdvanceResponseModel>>(
            "api/StaffSalaryAdvance/GetByStaffId", staff.Id)).Result!.Data!);
        // The monthly repayment spreads the advance over the months: 120000 / 4 = 30000. Nothing
        // is repaid yet, so the remaining amount equals the advance and the status starts as
        // PENDING.
        Assert.Equal((30_000m, 120_000m, "PENDING", staff.StaffCode),
            (saved.MonthlyRepaymentAmount, saved.RemainingAmount, saved.WorkflowStatus, saved.StaffCode));

        // Raising the instalment to 40000 is accepted, but 130000 is more than the 120000 still
        // owed and is refused.
        var repayment = await client.PostAsync<StaffSalaryAdvanceResponseModel>("api/StaffSalaryAdvance/UpdateRepayment",
            new StaffSalaryAdvanceRepaymentUpdateRequestModel { Id = saved.Id, MonthlyRepaymentAmount = 40_000m });
        Assert.Equal(40_000m, repayment.Result!.Data!.MonthlyRepaymentAmount);
        Assert.Equal(EnumRespType.ValidationError, (await client.PostAsync<StaffSalaryAdvanceResponseModel>("api/StaffSalaryAdvance/UpdateRepayment",
            new StaffSalaryAdvanceRepaymentUpdateRequestModel { Id = saved.Id, MonthlyRepaymentAmount = 130_000m })).Result!.Type);

        var summaries = await client.PostAsync<PagingResponse<StaffSalaryAdvanceSummaryResponseModel>>("api/StaffSalaryAdvance/getAllPaginated",
            new StaffSalaryAdvanceListRequestModel { PageSetting = new PageSettingModel { SearchValue = staff.StaffCode } });
        // The per-staff summary totals the remaining balance of that staff's advances, here the
        // single 120000.
        Assert.Equal(120_000m, Assert.Single(summaries.Result!.Data!.DataList).TotalRemainingBalance);

        // Staff with an advance still owed cannot be deleted; once the advance is deleted, the
        // same staff deletion succeeds.
        Assert.Equal(EnumRespType.ValidationError, (await client.PostAsync<StaffResponseModel>("api/Staff/Delete", staff.Id)).Result!.Type);
        AssertSuccess(await client.PostAsync<StaffSalaryAdvanceResponseModel>("api/StaffSalaryAdvance/Delete", saved.Id));
        AssertSuccess(await client.PostAsync<StaffResponseModel>("api/Staff/Delete", staff.Id));
    }
}
