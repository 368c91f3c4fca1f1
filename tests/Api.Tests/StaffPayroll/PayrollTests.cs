/*
 * Drives the payroll endpoints of the running API end to end: attendance-bonus rules, attendance
 * marks, benefit and deduction lines, salary advances, job history and salary payout. Every test
 * gets its client from ClientAsync, which on first use signs in once and creates a January bonus
 * rule in the random year Y, so the months tested later in Y fall under that rule. Each test
 * creates its own staff member, so its rows stay apart from other tests' even where months repeat.
 * Some tests open the API's database through the fixture to check payroll and repayment rows
 * directly.
 */
using Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;
using Domain.Features.StaffPayrollFeatures.SalaryPayoutFeatures;
using Domain.Features.StaffPayrollFeatures.StaffAttendanceFeatures;
using Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures;
using Domain.Features.StaffPayrollFeatures.StaffFeatures;
using Domain.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;
using Domain.Features.StaffPayrollFeatures.StaffSalaryAdvanceFeatures;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Models;
using static Api.Tests.StaffPayrollApi;

namespace Api.Tests;

/// <summary>
/// Attendance-bonus rules, attendance, benefits/deductions and salary payout through the running API.
/// All months lie in one random far-off year with a bonus rule from its January: 1 absence allowed, 20,000 bonus.
/// </summary>
[Collection("api")]
public class PayrollTests(ApiFixture fixture)
{
    /// <summary>
    /// One random year per test run, shared by all tests in the class; every date below is built
    /// from it.
    /// </summary>
    private static readonly int Y = RandomYear();
    /// <summary>
    /// Static, so one sign-in and one January bonus rule serve every test of the class.
    /// </summary>
    private static SignedInUser? _user;

    private async Task<HttpClient> ClientAsync()
    {
        // xUnit runs the tests of one class one after another, so this check lets the set-up run
        // only once.
        if (_user is null)
        {
            _user = await fixture.CreateUserAndSignInAsync();
            // The rule takes effect from January of Y with 1 allowed absence and a 20,000 bonus;
            // the March, April and June expectations below depend on it.
            AssertSuccess(await _user.Client.PostAsync<AttendanceBonusSettingResponseModel>("api/AttendanceBonusSetting/Create",
                new AttendanceBonusSettingRequestModel { EffectiveMonth = new DateOnly(Y, 1, 1), AllowedAbsentDays = 1, BonusAmount = 20_000m }));
        }
        return _user.Client;
    }

    /// <summary>
    /// Builds the staff, year and month key that Calculate, GetDetail and PayOut take.
    /// </summary>
    private static SalaryPayoutStaffRequestModel Month(StaffResponseModel staff, int month) => new() { StaffId = staff.Id, Year = Y, Month = month };

    /// <summary>
    /// Marks consecutive days from 'from', one entry per day; a day is ABSENT when its day-of-month
    /// is in absentDays. For example, April 1 with 10 days and absentDays 2, 3, 4 gives 7 PRESENT
    /// and 3 ABSENT.
    /// </summary>
    private static async Task MarkAsync(HttpClient client, int staffId, DateOnly from, int days, params int[] absentDays)
    {
        var entries = Enumerable.Range(0, days).Select(i => new StaffAttendanceMarkRequestModel
        {
            StaffId = staffId, AttendanceDate = from.AddDays(i), Status = absentDays.Contains(from.AddDays(i).Day) ? "ABSENT" : "PRESENT"
        }).ToList();
        AssertSuccess(await client.PostAsync<StaffAttendanceMarkBatchResponseModel>("api/StaffAttendance/Mark",
            new StaffAttendanceMarkBatchRequestModel { Entries = entries }));
    }

    /// <summary>
    /// Posts a line without asserting, so callers can check a refusal; every line is entered on
    /// April 5 of Y, and targetMonth is passed as a "year-month" string.
    /// </summary>
    private static Task<ApiReply<StaffBenefitDeductionLineResponseModel>> AddLineAsync(
        HttpClient client, int staffId, string type, string frequency, decimal amount, string? targetMonth = null)
        => client.PostAsync<StaffBenefitDeductionLineResponseModel>("api/StaffBenefitDeduction/Create", new StaffBenefitDeductionRequestModel
        {
            StaffId = staffId, Type = type, PayoutFrequency = frequency, ItemName = type + " item", Amount = amount,
            EntryDate = new DateOnly(Y, 4, 5), TargetMonth = targetMonth
        });

    [Fact]
    public async Task Bonus_rule_is_one_per_month_normalised_to_its_first_day_and_can_be_updated_and_deleted()
    {
        var client = await ClientAsync();
        // A mid-month date: the saved rule is expected under November 1, and posting the same rule
        // a second time is refused as a duplicate.
        var rule = new AttendanceBonusSettingRequestModel { EffectiveMonth = new DateOnly(Y, 11, 15), AllowedAbsentDays = 2, BonusAmount = 30_000m };
        AssertSuccess(await client.PostAsync<AttendanceBonusSettingResponseModel>("api/AttendanceBonusSetting/Create", rule));
        Assert.Equal(EnumRespType.DuplicateRecord,
            (await client.PostAsync<AttendanceBonusSettingResponseModel>("api/AttendanceBonusSetting/Create", rule)).Result!.Type);

        var all = await client.PostAsync<List<AttendanceBonusSettingResponseModel>>("api/AttendanceBonusSetting/GetAll", new object());
        var saved = Assert.Single(all.Result!.Data!, r => r.EffectiveMonth == new DateOnly(Y, 11, 1));
        // A rule whose month is still ahead is expected to show as Scheduled.
        Assert.Equal(AttendanceBonusRuleStatus.Scheduled, saved.Status);

        // Update reuses the request with the saved Id; after Delete, GetById is expected to report
        // NotFound.
        rule.Id = saved.Id;
        rule.BonusAmount = 35_000m;
        AssertSuccess(await client.PostAsync<AttendanceBonusSettingResponseModel>("api/AttendanceBonusSetting/Update", rule));
        Assert.Equal(35_000m, (await client.PostAsync<AttendanceBonusSettingResponseModel>("api/AttendanceBonusSetting/GetById", saved.Id)).Result!.Data!.BonusAmount);
        AssertSuccess(await client.PostAsync<AttendanceBonusSettingResponseModel>("api/AttendanceBonusSetting/Delete", saved.Id));
        Assert.Equal(EnumRespType.NotFound,
            (await client.PostAsync<AttendanceBonusSettingResponseModel>("api/AttendanceBonusSetting/GetById", saved.Id)).Result!.Type);
    }

    [Fact]
    public async Task Attendance_marks_show_in_the_weekly_grid_staff_detail_and_monthly_totals()
    {
        var client = await ClientAsync();
        // The staff member joins on March 3 of Y, so in the March 1–7 grid the first two days fall
        // before joining.
        var staff = await CreateStaffAsync(client, new DateOnly(Y, 3, 3), 300_000m);
        var mark = await client.PostAsync<StaffAttendanceMarkBatchResponseModel>("api/StaffAttendance/Mark", new StaffAttendanceMarkBatchRequestModel
        {
            Entries =
            [
                new() { StaffId = staff.Id, AttendanceDate = new DateOnly(Y, 3, 2), Status = "PRESENT" },
                new() { StaffId = staff.Id, AttendanceDate = new DateOnly(Y, 3, 3), Status = "PRESENT" },
                new() { StaffId = staff.Id, AttendanceDate = new DateOnly(Y, 3, 4), Status = "ABSENT" }
            ]
        });
        // The March 2 entry lies before the join date, so the batch is expected to count 2
        // successes and 1 failure.
        Assert.Equal((2, 1), (mark.Result!.Data!.SuccessCount, mark.Result!.Data.FailureCount));

        var grid = await client.PostAsync<PagingResponse<StaffAttendanceGridRowResponseModel>>("api/StaffAttendance/GetWeeklyGrid",
            new StaffAttendanceGridRequestModel
            {
                WeekStart = new DateOnly(Y, 3, 1), WeekEnd = new DateOnly(Y, 3, 7), PayrollYear = Y, PayrollMonth = 3,
                PageSetting = new PageSettingModel { SearchValue = staff.StaffCode }
            });
        var row = Assert.Single(grid.Result!.Data!.DataList);
        // Days before the join date show as IsBeforeJoin whatever their status; unmarked days have
        // a null Status, shown here as "-".
        Assert.Equal(["IsBeforeJoin", "IsBeforeJoin", "PRESENT", "ABSENT", "-", "-", "-"],
            row.Days.Select(d => d.IsBeforeJoin ? "IsBeforeJoin" : d.Status ?? "-"));
        // The 1 allowed absence comes from the January rule made in ClientAsync.
        Assert.Equal((1, 1, 1), (row.TotalPresentDays, row.TotalAbsentDays, row.AllowedAbsentDaysForMonth));

        var detail = await client.PostAsync<StaffAttendanceDetailResponseModel>("api/StaffAttendance/GetStaffDetail",
            new StaffAttendanceDetailRequestModel { StaffId = staff.Id, PayrollYear = Y, PayrollMonth = 3 });
        // The detail covers all 31 days of March, and 1 absence is within the 1 allowed, so the
        // bonus is earned.
        Assert.Equal((31, 1, true), (detail.Result!.Data!.Days.Count, detail.Result!.Data.TotalAbsentDays, detail.Result!.Data.BonusEarned));

        var monthly = await client.PostAsync<List<StaffAttendanceMonthlyPayrollRowResponseModel>>("api/StaffAttendance/GetMonthlyPayroll",
            new StaffAttendanceMonthlyPayrollRequestModel { Year = Y, Month = 3 });
        // Only March 3 counts as present, since the March 2 mark was refused.
        Assert.Equal(1, Assert.Single(monthly.Result!.Data!, r => r.StaffId == staff.Id).TotalPresentDays);
    }

    [Fact]
    public async Task Benefits_and_deductions_are_listed_totalled_summarised_and_settled()
    {
        var client = await ClientAsync();
        var staff = await CreateStaffAsync(client, new DateOnly(Y, 1, 1), 300_000m);
        // DAILY_CLEARING lines are expected to drop the target month, so the "ignored" value comes
        // back as null.
        var daily = (await AddLineAsync(client, staff.Id, "BENEFIT", "DAILY_CLEARING", 5_000m, "ignored")).Result!.Data!;
        Assert.Null(daily.TargetMonth);
        // A MONTHLY_CLEARING line targeting May gets its EntryDate moved to May 1 instead of the
        // April 5 sent; without a target month the same line is refused as a validation error.
        var monthly = (await AddLineAsync(client, staff.Id, "DEDUCTION", "MONTHLY_CLEARING", 8_000m, $"{Y}-05")).Result!.Data!;
        Assert.Equal(new DateOnly(Y, 5, 1), monthly.EntryDate);
        Assert.Equal(EnumRespType.ValidationError,
            (await AddLineAsync(client, staff.Id, "DEDUCTION", "MONTHLY_CLEARING", 8_000m)).Result!.Type);

        // Update sends the whole line again, renaming it Lunch and raising the amount from 5,000
        // to 6,000.
        AssertSuccess(await client.PostAsync<StaffBenefitDeductionLineResponseModel>("api/StaffBenefitDeduction/Update", new StaffBenefitDeductionRequestModel
        {
            Id = daily.Id, StaffId = staff.Id, Type = "BENEFIT", PayoutFrequency = "DAILY_CLEARING", ItemName = "Lunch",
            Amount = 6_000m, EntryDate = daily.EntryDate
        }));
        var totals = (await client.PostAsync<StaffBenefitDeductionTotalsResponseModel>("api/StaffBenefitDeduction/GetTotals",
            new StaffBenefitDeductionTotalsRequestModel { StaffId = staff.Id })).Result!.Data!;
        // Net is benefits less deductions: 6,000 − 8,000 = −2,000.
        Assert.Equal((6_000m, 8_000m, -2_000m), (totals.BenefitDailyTotal, totals.DeductionMonthlyTotal, totals.NetTotal));

        var summary = Assert.Single((await client.PostAsync<List<StaffBenefitDeductionStaffSummaryResponseModel>>("api/StaffBenefitDeduction/GetStaffSummaries",
            new StaffBenefitDeductionStaffSummaryListRequestModel { SearchKeyword = staff.StaffCode })).Result!.Data!);
        Assert.Equal((6_000m, 8_000m, -2_000m), (summary.TotalBenefits, summary.TotalDeductions, summary.RemainingAmount));

        // Settling a staff member outside a payout marks both lines settled without linking them
        // to a payroll.
        AssertSuccess(await client.PostAsync<bool>("api/StaffBenefitDeduction/SettleStaff", new StaffBenefitDeductionSettleRequestModel { StaffId = staff.Id }));
        var lines = (await client.PostAsync<List<StaffBenefitDeductionLineResponseModel>>("api/StaffBenefitDeduction/GetLines",
            new StaffBenefitDeductionLineListRequestModel { StaffId = staff.Id })).Result!.Data!;
        Assert.Equal(2, lines.Count(l => l.IsSettled && l.PayrollId == null));

        // Delete takes the line's Type along with its Id; afterwards only the Lunch benefit
        // remains.
        AssertSuccess(await client.PostAsync<StaffBenefitDeductionLineResponseModel>("api/StaffBenefitDeduction/Delete",
            new StaffBenefitDeductionDeleteRequestModel { Id = monthly.Id, Type = "DEDUCTION" }));
        Assert.Equal("Lunch", Assert.Single((await client.PostAsync<List<StaffBenefitDeductionLineResponseModel>>("api/StaffBenefitDeduction/GetLines",
            new StaffBenefitDeductionLineListRequestModel { StaffId = staff.Id })).Result!.Data!).ItemName);
    }

    [Fact]
    public async Task Payout_list_detail_calculate_and_calculate_all_agree()
    {
        var client = await ClientAsync();
        // No attendance, lines or advance in July, so the pending net equals the 310,000 salary.
        var staff = await CreateStaffAsync(client, new DateOnly(Y, 1, 1), 310_000m);
        var list = await client.PostAsync<PagingResponse<SalaryPayoutListRowResponseModel>>("api/SalaryPayout/GetAllPaginated",
            new SalaryPayoutListRequestModel { Year = Y, Month = 7, PageSetting = new PageSettingModel { SearchValue = staff.StaffCode } });
        var row = Assert.Single(list.Result!.Data!.DataList);
        // Before Calculate the row is PENDING but already shows the net it would pay and allows
        // calculation.
        Assert.Equal(("PENDING", 310_000m, true), (row.PaymentStatus, row.NetPayable, row.CanCalculate));

        var calculated = await client.PostAsync<SalaryPayoutDetailResponseModel>("api/SalaryPayout/Calculate", Month(staff, 7));
        Assert.Equal(("CALCULATED", 310_000m, true), (calculated.Result!.Data!.PaymentStatus, calculated.Result!.Data.NetPayable, calculated.Result!.Data.CanPayOut));
        Assert.Equal("CALCULATED", (await client.PostAsync<SalaryPayoutDetailResponseModel>("api/SalaryPayout/GetDetail", Month(staff, 7))).Result!.Data!.PaymentStatus);

        var all = await client.PostAsync<SalaryPayoutCalculateAllResponseModel>("api/SalaryPayout/CalculateAll",
            new SalaryPayoutMonthRequestModel { Year = Y, Month = 7 });
        // Only a lower bound is checked, since staff made by other tests in the same year may also
        // be counted.
        Assert.True(all.Result!.Data!.RecalculatedCount >= 1, all.Result!.Message);
    }

    [Fact]
    public async Task Payout_net_is_salary_less_absences_over_the_rule_plus_benefits_less_deductions_and_repayment()
    {
        var client = await ClientAsync();
        var staff = await CreateStaffAsync(client, new DateOnly(Y, 1, 1), 300_000m);
        // Three absences in April against the rule's one allowed, which also rules out the bonus.
        await MarkAsync(client, staff.Id, new DateOnly(Y, 4, 1), 10, absentDays: [2, 3, 4]);
        AssertSuccess(await AddLineAsync(client, staff.Id, "BENEFIT", "MONTHLY_CLEARING", 15_000m, $"{Y}-04"));
        AssertSuccess(await AddLineAsync(client, staff.Id, "DEDUCTION", "MONTHLY_CLEARING", 5_000m, $"{Y}-04"));
        // 60,000 over 3 months gives a 20,000 instalment, which is expected to be due in April for
        // a March advance.
        AssertSuccess(await client.PostAsync<StaffSalaryAdvanceResponseModel>("api/StaffSalaryAdvance/Create", new StaffSalaryAdvanceRequestModel
        {
            StaffId = staff.Id, AdvanceAmount = 60_000m, AdvanceDate = new DateOnly(Y, 3, 10), RepaymentMonths = 3
        }));

        var detail = (await client.PostAsync<SalaryPayoutDetailResponseModel>("api/SalaryPayout/Calculate", Month(staff, 4))).Result!.Data!;
        // 300,000 / 30 days × (3 absent − 1 allowed) = 20,000 off, no bonus; +15,000 − 5,000 − 20,000 repayment.
        Assert.Equal((20_000m, 0m, 15_000m, 5_000m, 20_000m, 270_000m),
            (detail.AbsenceDeduction, detail.AttendanceBonus, detail.TotalBenefits, detail.TotalDeductions, detail.AdvanceDeduction, detail.NetPayable));
    }

    [Fact]
    public async Task Paying_out_marks_the_month_paid_and_settles_its_benefits_deductions_and_repayment()
    {
        var client = await ClientAsync();
        var staff = await CreateStaffAsync(client, new DateOnly(Y, 1, 1), 300_000m);
        // Five days from June 1 with no absences, so the June bonus is earned.
        await MarkAsync(client, staff.Id, new DateOnly(Y, 6, 1), 5);
        AssertSuccess(await AddLineAsync(client, staff.Id, "BENEFIT", "MONTHLY_CLEARING", 15_000m, $"{Y}-06"));
        AssertSuccess(await AddLineAsync(client, staff.Id, "DEDUCTION", "MONTHLY_CLEARING", 5_000m, $"{Y}-06"));
        AssertSuccess(await client.PostAsync<StaffSalaryAdvanceResponseModel>("api/StaffSalaryAdvance/Create", new StaffSalaryAdvanceRequestModel
        {
            StaffId = staff.Id, AdvanceAmount = 60_000m, AdvanceDate = new DateOnly(Y, 6, 1), RepaymentMonths = 3
        }));
        // PayOut before Calculate is refused as a validation error.
        Assert.Equal(EnumRespType.ValidationError, (await client.PostAsync<SalaryPayoutDetailResponseModel>("api/SalaryPayout/PayOut", Month(staff, 6))).Result!.Type);
        AssertSuccess(await client.PostAsync<SalaryPayoutDetailResponseModel>("api/SalaryPayout/Calculate", Month(staff, 6)));

        var paid = (await client.PostAsync<SalaryPayoutDetailResponseModel>("api/SalaryPayout/PayOut", Month(staff, 6))).Result!.Data!;
        // 300,000 + 20,000 bonus + 15,000 benefit − 5,000 deduction − 20,000 instalment = 310,000;
        // once paid, the month can no longer be calculated.
        Assert.Equal(("PAID", 310_000m, false), (paid.PaymentStatus, paid.NetPayable, paid.CanCalculate));
        // A paid month is refused when calculated again.
        Assert.Equal(EnumRespType.ValidationError, (await client.PostAsync<SalaryPayoutDetailResponseModel>("api/SalaryPayout/Calculate", Month(staff, 6))).Result!.Type);

        var lines = (await client.PostAsync<List<StaffBenefitDeductionLineResponseModel>>("api/StaffBenefitDeduction/GetLines",
            new StaffBenefitDeductionLineListRequestModel { StaffId = staff.Id })).Result!.Data!;
        // Payout settles every line of the staff member against the payroll, so each one is
        // expected to carry a PayrollId.
        Assert.All(lines, l => Assert.True(l.IsSettled && l.PayrollId != null));
        var advance = Assert.Single((await client.PostAsync<List<StaffSalaryAdvanceResponseModel>>("api/StaffSalaryAdvance/GetByStaffId", staff.Id)).Result!.Data!);
        // One 20,000 instalment repaid: 60,000 − 20,000 = 40,000 left, with the advance still
        // REPAYING.
        Assert.Equal((40_000m, "REPAYING"), (advance.RemainingAmount, advance.WorkflowStatus));
        await using var db = fixture.NewDbContext();
        // The payout is expected to leave exactly one repayment row for the advance, holding the
        // 20,000 instalment.
        Assert.Equal(20_000m, (await db.StaffAdvanceRepayments.SingleAsync(r => r.AdvanceId == advance.Id)).Amount);

        // July's detail carries no benefits or deductions, since the June lines are settled, but
        // the next 20,000 instalment is still taken.
        var july = (await client.PostAsync<SalaryPayoutDetailResponseModel>("api/SalaryPayout/GetDetail", Month(staff, 7))).Result!.Data!;
        Assert.Equal((0m, 0m, 20_000m), (july.TotalBenefits, july.TotalDeductions, july.AdvanceDeduction));
    }

    [Fact]
    public async Task Salary_change_takes_effect_from_its_start_month()
    {
        var client = await ClientAsync();
        // The salary is 300,000 from January; the job-history entry raises it to 400,000 from
        // mid-August.
        var staff = await CreateStaffAsync(client, new DateOnly(Y, 1, 1), 300_000m);
        AssertSuccess(await client.PostAsync<StaffJobHistoryResponseModel>("api/StaffJobHistory/Create",
            new StaffJobHistoryRequestModel { StaffId = staff.Id, BaseSalary = 400_000m, EffectiveStartDate = new DateOnly(Y, 8, 15) }));

        var july = (await client.PostAsync<SalaryPayoutDetailResponseModel>("api/SalaryPayout/GetDetail", Month(staff, 7))).Result!.Data!;
        var august = (await client.PostAsync<SalaryPayoutDetailResponseModel>("api/SalaryPayout/GetDetail", Month(staff, 8))).Result!.Data!;
        // A change starting August 15 already sets August's base salary, while July keeps the old
        // one.
        Assert.Equal((300_000m, 400_000m), (july.RawBaseSalary, august.RawBaseSalary));
    }

    [Fact]
    public async Task Monthly_advance_deduction_repays_the_oldest_advance_into_the_payroll_once()
    {
        var client = await ClientAsync();
        var staff = await CreateStaffAsync(client, new DateOnly(Y, 1, 1), 300_000m);
        // Calculating September first creates the payroll row whose id
        // ProcessMonthlyAdvanceDeduction is then given.
        AssertSuccess(await client.PostAsync<SalaryPayoutDetailResponseModel>("api/SalaryPayout/Calculate", Month(staff, 9)));
        // This advance uses a fixed monthly repayment of 30,000 on 50,000 instead of a repayment
        // month count.
        AssertSuccess(await client.PostAsync<StaffSalaryAdvanceResponseModel>("api/StaffSalaryAdvance/Create", new StaffSalaryAdvanceRequestModel
        {
            StaffId = staff.Id, AdvanceAmount = 50_000m, AdvanceDate = new DateOnly(Y, 9, 1), MonthlyRepaymentAmount = 30_000m
        }));
        await using var db = fixture.NewDbContext();
        // PayrollMonth is stored as the first day of the month.
        var payrollId = (await db.StaffPayrolls.SingleAsync(p => p.StaffId == staff.Id && p.PayrollMonth == new DateOnly(Y, 9, 1))).Id;

        var request = new StaffAdvanceDeductionRequestModel { EmployeeId = staff.Id, PayrollMonthId = payrollId };
        var first = (await client.PostAsync<StaffAdvanceDeductionResponseModel>("api/StaffSalaryAdvance/ProcessMonthlyAdvanceDeduction", request)).Result!.Data!;
        var again = (await client.PostAsync<StaffAdvanceDeductionResponseModel>("api/StaffSalaryAdvance/ProcessMonthlyAdvanceDeduction", request)).Result!.Data!;
        // First call: 30,000 off the 300,000 salary, leaving 50,000 − 30,000 = 20,000; the second
        // call is expected to return the same figures rather than deduct again.
        Assert.Equal((30_000m, 270_000m, 20_000m), (first.ActualDeduction, first.NetSalary, first.NewRemainingBalance));
        Assert.Equal((30_000m, 20_000m), (again.ActualDeduction, again.NewRemainingBalance));
    }

    [Fact]
    public async Task Monthly_advance_deduction_on_a_calculated_payroll_charges_the_instalment_once_through_payout()
    {
        var client = await ClientAsync();
        var staff = await CreateStaffAsync(client, new DateOnly(Y, 1, 1), 300_000m);
        // The same April absences as the net test: 20,000 off for two days over the rule.
        await MarkAsync(client, staff.Id, new DateOnly(Y, 4, 1), 10, absentDays: [2, 3, 4]);
        AssertSuccess(await client.PostAsync<StaffSalaryAdvanceResponseModel>("api/StaffSalaryAdvance/Create", new StaffSalaryAdvanceRequestModel
        {
            StaffId = staff.Id, AdvanceAmount = 40_000m, AdvanceDate = new DateOnly(Y, 3, 10), MonthlyRepaymentAmount = 25_000m
        }));
        // 300,000 − 20,000 for two absences over the rule − 25,000 instalment.
        Assert.Equal(255_000m, (await client.PostAsync<SalaryPayoutDetailResponseModel>("api/SalaryPayout/Calculate", Month(staff, 4))).Result!.Data!.NetPayable);
        await using var db = fixture.NewDbContext();
        var payrollId = (await db.StaffPayrolls.SingleAsync(p => p.StaffId == staff.Id && p.PayrollMonth == new DateOnly(Y, 4, 1))).Id;

        var processed = (await client.PostAsync<StaffAdvanceDeductionResponseModel>("api/StaffSalaryAdvance/ProcessMonthlyAdvanceDeduction",
            new StaffAdvanceDeductionRequestModel { EmployeeId = staff.Id, PayrollMonthId = payrollId })).Result!.Data!;
        // Processing the already calculated payroll keeps the 255,000 net instead of taking the
        // 25,000 a second time; 40,000 − 25,000 = 15,000 left.
        Assert.Equal((25_000m, 255_000m, 15_000m), (processed.ActualDeduction, processed.NetSalary, processed.NewRemainingBalance));

        var paid = await client.PostAsync<SalaryPayoutDetailResponseModel>("api/SalaryPayout/PayOut", Month(staff, 4));
        AssertSuccess(paid);
        // PayOut is expected to keep the single 25,000 instalment, with one repayment row in the
        // database for it.
        Assert.Equal(("PAID", 255_000m, 25_000m), (paid.Result!.Data!.PaymentStatus, paid.Result.Data.NetPayable, paid.Result.Data.AdvanceDeduction));
        var advance = Assert.Single((await client.PostAsync<List<StaffSalaryAdvanceResponseModel>>("api/StaffSalaryAdvance/GetByStaffId", staff.Id)).Result!.Data!);
        Assert.Equal(15_000m, advance.RemainingAmount);
        Assert.Equal(25_000m, (await db.StaffAdvanceRepayments.SingleAsync(r => r.AdvanceId == advance.Id)).Amount);
    }
}
