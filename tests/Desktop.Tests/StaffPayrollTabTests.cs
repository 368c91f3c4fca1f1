/*
 * Drives the staff and payroll page's tabs through their view models and windows, then reads the
 * results back through ApiService. Each test first opens a tab through OpenTab, which awaits one
 * shared sign-in task, so every API call below comes after sign-in. Tests make their own data with
 * unique names, staff mostly through AddStaff straight on the API, and find it again by searching
 * the tab's list. Press and the direct command calls do the work. History, Lines, Advances and
 * Detail then fetch what the API stored, so each assertion checks saved data.
 */
using System.Globalization;
using Admin.App.Apis;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using CommunityToolkit.Mvvm.Input;
using Domain.Features.MasterSetupFeatures.PositionFeatures;
using Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;
using Domain.Features.StaffPayrollFeatures.SalaryPayoutFeatures;
using Domain.Features.StaffPayrollFeatures.StaffAttendanceFeatures;
using Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures;
using Domain.Features.StaffPayrollFeatures.StaffFeatures;
using Domain.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;
using Domain.Features.StaffPayrollFeatures.StaffSalaryAdvanceFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP;
using SmartLedgerAPP.Features.Reusable;
using SmartLedgerAPP.Features.StaffPayrollFeatures;
using SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;
using SmartLedgerAPP.Features.StaffPayrollFeatures.AttendanceFeatures;
using SmartLedgerAPP.Features.StaffPayrollFeatures.BenefitDeductionFeatures;
using SmartLedgerAPP.Features.StaffPayrollFeatures.SalaryManagementFeatures;
using SmartLedgerAPP.Features.StaffPayrollFeatures.SalaryPayoutFeatures;
using SmartLedgerAPP.Features.StaffPayrollFeatures.StaffFeatures;
using SmartLedgerAPP.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;
using SmartLedgerAPP.Features.StaffPayrollFeatures.StaffSalaryAdvanceFeatures;

namespace Desktop.Tests;

/// <summary>
/// The staff and payroll page against the real API: each tab opens in the page with its view, and each job runs
/// through the view models' commands as the views' buttons call them; the API's data is checked afterwards.
/// </summary>
public class StaffPayrollTabTests
{
    /// <summary>
    /// Holds the single sign-in task that all tests share; it stays null until SignedIn is first
    /// read.
    /// </summary>
    private static Task? _signedIn;
    /// <summary>
    /// The ??= starts sign-in only on first access, and later tests await the same task, so sign-in
    /// runs once per run; if that task faulted, every later await rethrows its exception.
    /// </summary>
    private static Task SignedIn => _signedIn ??= ApiServer.SignInAsync();
    private static ApiService Api => App.Current.Services.GetRequiredService<ApiService>();
    /// <summary>
    /// Taken from the local clock, so the months below follow the machine's date when the test
    /// runs.
    /// </summary>
    private static DateOnly Today => DateOnly.FromDateTime(DateTime.Today);
    private static DateOnly FirstOfMonth => new(Today.Year, Today.Month, 1);
    /// <summary>
    /// The prefix, a space and the first 8 hex digits of a fresh GUID in "N" form; searches by this
    /// name then match only this test's row, which lets Assert.Single hold against data left by
    /// earlier runs.
    /// </summary>
    private static string Unique(string prefix) => prefix + " " + Guid.NewGuid().ToString("N")[..8];

    /// <summary>
    /// Covers one staff member's full path: create through the form, edit, history window, delete.
    /// </summary>
    [AvaloniaFact]
    public async Task Staff_tab_adds_edits_shows_history_and_deletes()
    {
        // Index 0 of the page's sub-tabs is expected to hold the staff list.
        var list = await OpenTab<StaffListViewModel, StaffListView>(0);
        var position = Unique("Position");
        // A fresh position is made first so the form's position lookup is known to contain one
        // entry this test can pick.
        Assert.True((await Api.PositionCreate(new PositionRequestModel { PositionName = position })).IsSuccess);
        var name = Unique("Staff");
        var form = new StaffFormViewModel();
        await form.GetNextStaffCode();
        // The lookups fill in on their own after the form is made, so the test waits until both
        // the state codes and the new position are there.
        await Until(() => form.NrcStateCodes.Count > 0 && form.Positions.Any(p => p.PositionName == position), "lookups");
        // Picking state code 12 loads that state's townships, which arrive later, hence the wait
        // for TownshipList.
        form.SelectedStateCode = form.NrcStateCodes.Single(s => s.Code == 12);
        await Until(() => form.TownshipList.Count > 0, "townships");
        form.SelectedTownshipCode = form.TownshipList[0];
        form.NrcNumber = "654321";
        // The position must come from the form's own list (same instance), not a new object, so
        // Single is used to pick it.
        form.SelectedPosition = form.Positions.Single(p => p.PositionName == position);
        (form.Staff.Name, form.Staff.Phone, form.Staff.Address) = (name, "0912345678", "Yangon");
        (form.Staff.EmergencyContactName, form.Staff.EmergencyContactPhone) = ("Daw Mya", "0998765432");
        (form.Staff.EmergencyContactRelationship, form.Staff.EmergencyContactAddress) = ("Mother", "Mandalay");
        // Press expects the create window to close; if it stays open, the form's ErrorMessage
        // appears in the failure text.
        await Press(new StaffCreateView { DataContext = form }, "btn-primary");

        // The row is found by the unique name; the assertions below check the code prefix and how
        // the NRC is built from state, township, "(N)" and number.
        var row = await Find(list.DataGrid, name, s => s.Name == name);
        Assert.StartsWith("ST", row.StaffCode);
        Assert.Equal($"12/{form.SelectedTownshipCode.TownshipCode}(N)654321", row.Nrc);
        Assert.Equal(position, row.Position);

        // A new form loaded by id shows that the saved NRC parts read back into the edit fields.
        var edit = new StaffFormViewModel();
        await edit.LoadStaffDataAsync(row.Id);
        Assert.Equal("654321", edit.NrcNumber);
        edit.Staff.Phone = "09111222333";
        await Press(new StaffEditView { DataContext = edit }, "btn-primary");
        // The search with a phone match shows the edit reached the list, not just the form.
        await Find(list.DataGrid, name, s => s.Phone == "09111222333");

        // A staff member created once has exactly one history record, holding the position chosen
        // above.
        var history = new EmployeeDetailHistoryViewModel(row.Id, row.StaffCode, row.Name, row.Position);
        new EmployeeDetailHistoryWindow { DataContext = history }.Show();
        await Until(() => history.DataGrid.Items.Count == 1, "history");
        Assert.Equal(position, history.DataGrid.Items[0].Position);

        // A separate form is loaded for deletion; the dialog answer is registered before the press
        // so the confirm dialog is accepted as soon as it opens.
        var doomed = new StaffFormViewModel();
        await doomed.LoadStaffDataAsync(row.Id);
        AppSession.AnswerNextDialog(confirm: true);
        await Press(new StaffEditView { DataContext = doomed }, "btn-delete");
        // Deletion is checked against the API's full staff list rather than the tab's list.
        Assert.DoesNotContain((await Api.StaffList()).Data!, s => s.Id == row.Id);
    }

    [AvaloniaFact]
    public async Task Job_history_tab_adds_a_change_record()
    {
        // Index 1 is the job history tab.
        var list = await OpenTab<StaffJobHistoryListViewModel, StaffJobHistoryListView>(1);
        var staff = await AddStaff(300000, FirstOfMonth);
        var row = await Find(list.DataGrid, staff.Name, h => h.StaffId == staff.Id);

        // Only salary and position are set; the assertion below expects the record's effective
        // start to fall on the first of next month.
        var record = new AddEmployeeRecordViewModel(row) { BaseSalary = 420000, Position = "Senior Driver" };
        await Press(new AddEmployeeRecordDialog { DataContext = record }, "btn-primary");

        var records = await History(staff.Id);
        // Two records: the one made with the staff member and the one just added, and only the
        // added one is current.
        Assert.Equal(2, records.Count);
        var added = Assert.Single(records, r => r.IsCurrent);
        Assert.Equal((420000m, "Senior Driver", FirstOfMonth.AddMonths(1)), (added.BaseSalary, added.Position, added.EffectiveStartDate));
    }

    [AvaloniaFact]
    public async Task Salary_tab_changes_a_salary_from_a_later_month()
    {
        // Index 2 is the salary management tab.
        var list = await OpenTab<SalaryManagementListViewModel, SalaryManagementListView>(2);
        var staff = await AddStaff(300000, FirstOfMonth);
        var row = await Find(list.DataGrid, staff.Name, s => s.StaffId == staff.Id);

        var detail = new SalaryDetailDialogViewModel(row);
        await detail.LoadAsync();
        new SalaryDetailDialogView { DataContext = detail }.Show();
        // The sequence is start the change, enter the amount as text, step the effective month
        // once, then save; the result is expected to start two months after the first of this
        // month.
        detail.StartChangeCommand.Execute(null);
        detail.SalaryInput = "450000";
        detail.NextEffectiveMonthCommand.Execute(null);
        await detail.SaveCommand.ExecuteAsync(null);

        // ErrorMessage serves as the failure text when the dialog did not save.
        Assert.True(detail.Saved, detail.ErrorMessage);
        var current = Assert.Single(await History(staff.Id), r => r.IsCurrent);
        Assert.Equal((450000m, FirstOfMonth.AddMonths(2)), (current.BaseSalary, current.EffectiveStartDate));
    }

    [AvaloniaFact]
    public async Task Attendance_tab_fills_a_day_and_shows_the_month()
    {
        // Index 3 is the attendance tab; its list is refreshed later to see the saved day.
        var list = await OpenTab<AttendanceListViewModel, AttendanceListView>(3);
        var staff = await AddStaff(300000, FirstOfMonth);

        var fill = new FillAttendanceViewModel();
        new FillAttendanceView { DataContext = fill }.Show();
        // The fill grid loads its rows by itself; the new staff member's row shows that load is
        // done.
        await Until(() => fill.Rows.Any(r => r.StaffId == staff.Id), "fill rows");
        var row = fill.Rows.Single(r => r.StaffId == staff.Id);
        // Toggling today's cell is expected to turn it ABSENT, as the API check below confirms.
        row.ToggleCellCommand.Execute(row.Days.Single(d => d.Date == Today));
        AppSession.AnswerNextDialog(confirm: true);
        await fill.SaveCommand.ExecuteAsync(null);
        // Save sends every open day of the week: the toggled one absent, the others present as shown.
        var present = row.Days.Count(d => !d.IsLocked && d.Status == "PRESENT");

        // The API's month detail for this staff member confirms today was stored as ABSENT.
        var month = await Api.GetStaffAttendanceDetail(new StaffAttendanceDetailRequestModel { StaffId = staff.Id, PayrollYear = Today.Year, PayrollMonth = Today.Month });
        Assert.Equal("ABSENT", month.Data!.Days.Single(d => d.AttendanceDate == Today).Status);

        await list.RefreshAsync();
        var overview = Assert.Single(list.ListContext.Items, r => r.StaffId == staff.Id);
        // The overview shows counts as strings: the days saved as present, and one absence.
        Assert.Equal((present.ToString(), "1"), (overview.EarnedAmount, overview.DeductionAmount));
        Assert.Equal("ABSENT", overview.Days.Single(d => d.Date == Today).Status);

        var detail = new StaffAttendanceDetailViewModel();
        await detail.LoadAsync(staff.Id, Today.Year, Today.Month);
        new StaffAttendanceDetailView { DataContext = detail }.Show();
        // The detail view model counts the single absence from its own load.
        Assert.Equal(1, detail.TotalAbsentDays);

        // Stepping back and forward again before the first answer comes: the grid ends on this week alone.
        fill.PreviousWeekCommand.Execute(null);
        // Both commands are fired back to back without waiting, so the loads for the previous week
        // and this week overlap.
        fill.NextWeekCommand.Execute(null);
        await Until(() => !fill.IsLoading, "grid idle");
        Assert.All(fill.Rows, r => Assert.Contains(r.Days, d => d.Date == Today));
        // A further second of UI-thread work gives any late answer for the previous week time to
        // land; the rows must still hold today.
        await Task.Delay(1000);
        Dispatcher.UIThread.RunJobs();
        Assert.All(fill.Rows, r => Assert.Contains(r.Days, d => d.Date == Today));
    }

    /// <summary>
    /// Attendance bonus rules are reached from the attendance tab, so it is opened for its page and
    /// the list is not used.
    /// </summary>
    [AvaloniaFact]
    public async Task Bonus_rules_add_change_and_delete_a_rule()
    {
        await OpenTab<AttendanceListViewModel, AttendanceListView>(3);
        var form = new AttendanceBonusSettingFormViewModel { AllowedAbsentDaysValue = 2 };
        form.Setting.BonusAmount = 15000;
        // Steps the effective month forward 30 to 529 times at random, so this rule's month is
        // unlikely to match a rule left by another run; the Single lookup below depends on it.
        for (var i = 0; i < 30 + Random.Shared.Next(500); i++) form.NextEffectiveMonthCommand.Execute(null);
        await Press(new AttendanceBonusSettingCreateView { DataContext = form }, "btn-primary");

        var panel = new AttendanceBonusSettingPanelViewModel();
        // The panel loads its rules by itself; the wait ends once the new rule's month appears.
        await Until(() => panel.Rules.Any(r => r.EffectiveMonth == form.EffectiveMonth), "rules");
        var rule = panel.Rules.Single(r => r.EffectiveMonth == form.EffectiveMonth);
        // A rule dated months ahead is expected to report Scheduled.
        Assert.Equal((2, 15000m, AttendanceBonusRuleStatus.Scheduled), (rule.AllowedAbsentDays, rule.BonusAmount, rule.Status));

        var edit = new AttendanceBonusSettingFormViewModel();
        await edit.LoadSettingDataAsync(rule.Id);
        edit.Setting.BonusAmount = 18000;
        await Press(new AttendanceBonusSettingEditView { DataContext = edit }, "btn-primary");
        // The new bonus amount is read back by id from the API.
        Assert.Equal(18000m, (await Api.GetAttendanceBonusSettingById(rule.Id)).Data!.BonusAmount);

        AppSession.AnswerNextDialog(confirm: true);
        // The same edit form deletes the rule once the confirm dialog is answered.
        await edit.DeleteSettingCommand.ExecuteAsync(null);
        Assert.DoesNotContain((await Api.AttendanceBonusSettingList()).Data!, r => r.Id == rule.Id);
    }

    [AvaloniaFact]
    public async Task Benefits_tab_adds_a_line_in_the_workspace_and_settles_the_staff()
    {
        // Index 4 is the benefits and deductions tab.
        var list = await OpenTab<BenefitDeductionListViewModel, BenefitDeductionListView>(4);
        var staff = await AddStaff(300000, FirstOfMonth);
        var summary = await Find(list.DataGrid, staff.Name, s => s.StaffId == staff.Id);

        var workspace = new BenefitDeductionWorkspaceViewModel(summary);
        var window = new BenefitDeductionWorkspaceView { DataContext = workspace };
        window.Show();
        // The deduction type, monthly frequency, name and amount text are set as the workspace's
        // controls would set them.
        workspace.SelectDeductionCommand.Execute(null);
        workspace.IsFormMonthly = true;
        (workspace.ItemName, workspace.AmountText) = ("Uniform", "7000");
        workspace.IsListMonthly = true;
        await workspace.SubmitCommand.ExecuteAsync(null);
        // Waits until "Uniform" shows as text in the workspace window's visual tree.
        await Until(() => window.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Text == "Uniform"), "the line in the workspace");

        var line = Assert.Single(await Lines(staff.Id));
        // The API holds one line: a monthly-clearing deduction of 7000, not yet settled.
        Assert.Equal(("DEDUCTION", "MONTHLY_CLEARING", 7000m, false), (line.Type, line.PayoutFrequency, line.Amount, line.IsSettled));

        AppSession.AnswerNextDialog(confirm: true);
        // Settling takes the summary row as parameter and needs the confirm dialog answered.
        await list.SettleStaffCommand.ExecuteAsync(summary);
        Assert.True(Assert.Single(await Lines(staff.Id)).IsSettled);
    }

    [AvaloniaFact]
    public async Task Advance_tab_adds_changes_the_repayment_settles_and_deletes_an_advance()
    {
        // Index 5 is the salary advance tab.
        var list = await OpenTab<StaffSalaryAdvanceListViewModel, StaffSalaryAdvanceListView>(5);
        var staff = await AddStaff(300000, FirstOfMonth);
        var form = new StaffSalaryAdvanceFormViewModel();
        // The form is set up for the staff member made just above.
        await form.InitializeForStaffAsync(staff.Id);
        new StaffSalaryAdvanceCreateView { DataContext = form }.Show();
        (form.AdvanceAmountText, form.MonthlyRepaymentAmountText) = ("90000", "30000");
        await form.SubmitAdvanceCommand.ExecuteAsync(null);

        // A new advance starts with its whole amount remaining.
        var advance = Assert.Single(await Advances(staff.Id));
        Assert.Equal((90000m, 30000m, 90000m), (advance.AdvanceAmount, advance.MonthlyRepaymentAmount, advance.RemainingAmount));
        await Find(list.DataGrid, staff.Name, s => s.StaffId == staff.Id && s.TotalAdvanceAmount == 90000);

        // Selecting the history item makes the next submit change that advance; Assert.Single
        // below shows no second advance was added.
        form.SelectHistoryItemCommand.Execute(Assert.Single(form.AdvanceHistory));
        form.MonthlyRepaymentAmountText = "45000";
        await form.SubmitAdvanceCommand.ExecuteAsync(null);
        Assert.Equal(45000m, Assert.Single(await Advances(staff.Id)).MonthlyRepaymentAmount);

        // A double-tapped advance opens in the edit window; "cleared" and update settle it.
        StaffSalaryAdvanceEditView? edit = null;
        // The class handler catches the edit window when it opens; disposing it at the end of the
        // using block removes it so later tests are unaffected.
        using (Window.WindowOpenedEvent.AddClassHandler<StaffSalaryAdvanceEditView>((window, _) => edit = window))
        {
            // The command is kept as a task rather than awaited, because it is still running while
            // the edit window is open; it is awaited only after that window's button is pressed.
            var opening = form.OpenEditAdvanceCommand.ExecuteAsync(Assert.Single(form.AdvanceHistory));
            await Until(() => edit is not null, "the edit window");
            ((StaffSalaryAdvanceFormViewModel)edit!.DataContext!).IsCleared = true;
            await Run(Button(edit, "btn-primary"));
            await opening;
        }
        // Settling clears the remaining amount in the form's own history as well as in the API.
        Assert.Equal(0m, Assert.Single(form.AdvanceHistory).RemainingAmount);
        Assert.True(Assert.Single(await Advances(staff.Id)).IsSettled);
        await Find(list.DataGrid, staff.Name, s => s.StaffId == staff.Id && s.TotalRemainingBalance == 0);

        AppSession.AnswerNextDialog(confirm: true);
        await form.DeleteHistoryAdvanceCommand.ExecuteAsync(Assert.Single(form.AdvanceHistory));
        Assert.Empty(await Advances(staff.Id));
    }

    [AvaloniaFact]
    public async Task Payout_tab_calculates_all_and_pays_a_staff_member_out()
    {
        // Index 6 is the salary payout tab.
        var list = await OpenTab<SalaryPayoutListViewModel, SalaryPayoutListView>(6);
        // Joining on the first of last month puts the staff member on that whole month's payroll.
        var staff = await AddStaff(300000, FirstOfMonth.AddMonths(-1));
        // The list moves to last month, the month this test calculates and pays.
        await list.PreviousMonthCommand.ExecuteAsync(null);

        AppSession.AnswerNextDialog(confirm: true);
        await list.CalculateAllCommand.ExecuteAsync(null);
        var row = await Find(list.DataGrid, staff.Name, r => r.StaffId == staff.Id);
        // The list's ErrorMessage serves as the failure text if calculation did not mark the row.
        Assert.True(row.IsCalculated, list.ErrorMessage);

        await list.SelectRowCommand.ExecuteAsync(row);
        var window = new SalaryPayoutDetailView { DataContext = row };
        window.Show();
        AppSession.AnswerNextDialog(confirm: true);
        // stays is true because the detail window is expected to remain open after paying.
        await Press(window, "btn-primary", stays: true);

        // The API's status for last month confirms the payment.
        Assert.Equal("PAID", (await Detail(staff.Id, FirstOfMonth.AddMonths(-1))).PaymentStatus);
        Assert.True(row.IsPaid);
    }

    [AvaloniaFact]
    public async Task Payout_detail_shows_the_month_as_the_api_calculates_it()
    {
        var list = await OpenTab<SalaryPayoutListViewModel, SalaryPayoutListView>(6);
        // Last month is used for every entry below.
        var month = FirstOfMonth.AddMonths(-1);
        // Joining on the tenth makes the month prorated, as asserted below.
        var staff = await AddStaff(310000, month.AddDays(9));
        // The benefit targets the month by its "yyyy-MM" text, formatted with the invariant
        // culture.
        Assert.True((await Api.StaffBenefitDeductionCreate(new StaffBenefitDeductionRequestModel
        {
            StaffId = staff.Id, Type = "BENEFIT", PayoutFrequency = "MONTHLY_CLEARING", ItemName = "Overtime", Amount = 12000,
            EntryDate = month, TargetMonth = month.ToString("yyyy-MM", CultureInfo.InvariantCulture)
        })).IsSuccess);
        // An advance of 50000 with a monthly repayment of 20000, so one repayment is due in the
        // month.
        Assert.True((await Api.StaffSalaryAdvanceCreate(new StaffSalaryAdvanceRequestModel
        {
            StaffId = staff.Id, AdvanceAmount = 50000, MonthlyRepaymentAmount = 20000, RemainingAmount = 50000, AdvanceDate = month
        })).IsSuccess);
        // One absence, on the thirteenth.
        Assert.True((await Api.MarkStaffAttendanceBatch(new StaffAttendanceMarkBatchRequestModel
        {
            Entries = [new() { StaffId = staff.Id, AttendanceDate = month.AddDays(12), Status = "ABSENT" }]
        })).IsSuccess);
        // The list moves to last month before the search, so the row shows that month.
        await list.PreviousMonthCommand.ExecuteAsync(null);
        var row = await Find(list.DataGrid, staff.Name, r => r.StaffId == staff.Id);
        // Before calculation the row shows the whole remaining advance as owed.
        Assert.Equal(50000m, row.AdvanceOwed);

        // Only this row is calculated, through its own command.
        await row.CalculateCommand.ExecuteAsync(null);
        var window = new SalaryPayoutDetailView { DataContext = row };
        window.Show();
        Dispatcher.UIThread.RunJobs();

        // The API's own figures are the reference: the row must match each one.
        var api = await Detail(staff.Id, month);
        Assert.Equal("CALCULATED", api.PaymentStatus);
        Assert.True(api.IsProrated && api.TotalBenefits == 12000 && api.AdvanceDeduction == 20000, "a month with proration, a benefit and a repayment");
        Assert.Equal((api.BaseSalaryUsed, api.TotalBenefits, api.AbsenceDeduction, api.AttendanceBonus, api.AdvanceDeduction, api.NetPayable),
            (row.BaseSalary, row.TotalBenefits, row.AbsenceDeduction, row.AttendanceBonus, row.AdvanceDeduction, row.NetPayable));
        var shown = window.GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text).ToList();
        // Net payable is expected twice in the window, formatted N0 in the current culture and
        // followed by " MMK".
        Assert.Equal(2, shown.Count(t => t == string.Format(CultureInfo.CurrentCulture, "{0:N0} MMK", api.NetPayable)));
        // Base and advance amounts show with a leading "+" and "−" sign, formatted N0 in the
        // invariant culture.
        Assert.Contains("+" + api.BaseSalaryUsed.ToString("N0", CultureInfo.InvariantCulture), shown);
        Assert.Contains("−" + api.AdvanceDeduction.ToString("N0", CultureInfo.InvariantCulture), shown);
    }

    /// <summary>Opens the staff and payroll page on a tab; checks the tab shows its view; returns its view model.</summary>
    private static async Task<TList> OpenTab<TList, TView>(int index) where TView : Control
    {
        // Every test calls OpenTab first, so sign-in finishes before any test's API calls.
        await SignedIn;
        // A new page and window per test; only the sub-tab selection is shared with the page's own
        // code.
        var page = new StaffPayrollViewModel();
        var window = new Window { Width = 1600, Height = 1000, Content = new StaffPayrollView { DataContext = page } };
        window.Show();
        page.SelectedSubTab = page.SubTabs[index];
        Dispatcher.UIThread.RunJobs();
        // Exactly one view of the expected type must be in the window's visual tree for the
        // selected tab.
        Assert.Single(window.GetVisualDescendants().OfType<TView>());
        return Assert.IsType<TList>(page.SubTabs[index].Content);
    }

    private static async Task<StaffResponseModel> AddStaff(decimal salary, DateOnly joinDate)
    {
        var name = Unique("Staff");
        // Staff are created straight through the API with fixed details; only the name, salary and
        // join date vary.
        var reply = await Api.StaffCreate(new StaffRequestModel
        {
            Name = name, Dob = new DateOnly(1990, 5, 1), Gender = "ကျား", Nrc = "12/KAMATA(N)123456", Position = "Driver",
            JoinDate = joinDate, BaseSalary = salary, Address = "Yangon", Phone = "0912345678", EmergencyContactName = "Daw Mya",
            EmergencyContactPhone = "0998765432", EmergencyContactRelationship = "Mother", EmergencyContactAddress = "Mandalay"
        });
        // The reply's Message serves as the failure text.
        Assert.True(reply.IsSuccess, reply.Message);
        // Found again by the unique name in the full staff list; Single fails if the name is
        // missing or repeated.
        return (await Api.StaffList()).Data!.Single(s => s.Name == name);
    }

    /// <summary>
    /// Reads only the first page of 50 history records.
    /// </summary>
    private static async Task<List<StaffJobHistoryResponseModel>> History(int staffId) =>
        (await Api.StaffJobHistoryListPaginated(new StaffJobHistoryListRequestModel { StaffId = staffId, PageSetting = new PageSettingModel { PageNo = 1, PageSize = 50 } })).Data!.DataList;

    private static async Task<List<StaffBenefitDeductionLineResponseModel>> Lines(int staffId) =>
        (await Api.StaffBenefitDeductionGetLines(new StaffBenefitDeductionLineListRequestModel { StaffId = staffId })).Data!;

    private static async Task<List<StaffSalaryAdvanceResponseModel>> Advances(int staffId) =>
        (await Api.GetStaffSalaryAdvanceByStaffId(staffId)).Data!;

    /// <summary>
    /// Reads the payout detail for the year and month of the given date.
    /// </summary>
    private static async Task<SalaryPayoutDetailResponseModel> Detail(int staffId, DateOnly month) =>
        (await Api.SalaryPayoutGetDetail(new SalaryPayoutStaffRequestModel { StaffId = staffId, Year = month.Year, Month = month.Month })).Data!;

    /// <summary>
    /// Shows the window and presses its visible button of the style class; unless told otherwise the window is
    /// expected to close (saved).
    /// </summary>
    private static async Task Press(Window window, string styleClass, bool stays = false)
    {
        // Showing the window and running UI jobs builds its visual tree, so the button can be
        // found.
        window.Show();
        Dispatcher.UIThread.RunJobs();
        // Only a visible button with a command is pressed, so a hidden button of the same class is
        // skipped.
        var button = window.GetVisualDescendants().OfType<Button>()
            .First(b => b.Classes.Contains(styleClass) && b.Command is not null && b.IsEffectivelyVisible);
        // A disabled command fails here instead of silently doing nothing.
        Assert.True(button.Command!.CanExecute(button.CommandParameter));
        // Async commands are awaited, so the API call has finished before the checks.
        if (button.Command is IAsyncRelayCommand command) await command.ExecuteAsync(button.CommandParameter);
        else button.Command.Execute(button.CommandParameter);
        // Runs work queued on the UI thread, such as closing the window, before the visibility
        // check.
        Dispatcher.UIThread.RunJobs();
        // The form's ErrorMessage, read by reflection if the view model has one, explains why it
        // stayed open.
        if (!stays)
            Assert.False(window.IsVisible, "the form stays open: " + window.DataContext?.GetType().GetProperty("ErrorMessage")?.GetValue(window.DataContext));
    }
}
