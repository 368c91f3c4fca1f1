/*
 * Drives the expense-type, expense-record and accounts-receivable endpoints end to end with one
 * signed-in user. Each test instance gets its own short tag, put into names or payees, so later
 * searches by that tag find only the rows that test made. Create, list, get, update and delete are
 * checked in order, with GetById expected to answer NotFound after delete. Two further tests check
 * the daily expense numbers and that a bad request comes back as a failed result instead of a
 * server error.
 */
using Domain.Features.ExpenseFeatures.AccountsReceivableFeatures;
using Domain.Features.ExpenseFeatures.ExpenseRecordFeatures;
using Domain.Features.ExpenseFeatures.ExpenseTypeFeatures;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Models;

namespace Api.Tests;

[Collection("api")]
public class ExpenseTests(ApiFixture fx) : IAsyncLifetime
{
    /// <summary>
    /// Static, so the sign-in done by InitializeAsync happens once and later instances of this
    /// class reuse it.
    /// </summary>
    private static SignedInUser? _user;
    private HttpClient Client => _user!.Client;
    /// <summary>
    /// A new instance per test gives each test its own eight-character tag taken from a GUID.
    /// </summary>
    private readonly string _tag = Guid.NewGuid().ToString("N")[..8];

    public async Task InitializeAsync() => _user ??= await fx.CreateUserAndSignInAsync();
    public Task DisposeAsync() => Task.CompletedTask;

    /// <summary>
    /// Returns only the parsed Result and drops the HTTP status.
    /// </summary>
    private async Task<Result<T>> PostAsync<T>(string endpoint, object? payload)
        => (await Client.PostAsync<T>(endpoint, payload)).Result!;

    private async Task<List<T>> PageAsync<T>(string endpoint, string search)
    {
        // PageSize 50 leaves room for every row a single test creates under one tag; the assertion
        // message carries the server's reason on failure.
        var result = await PostAsync<PagingResponse<T>>(endpoint,
            new { PageSetting = new PageSettingModel { SearchValue = search, PageSize = 50 } });
        Assert.True(result.IsSuccess, result.Message);
        return result.Data!.DataList;
    }

    /// <summary>
    /// Amount 1000 with Tax 50; the tagged payee is what the paginated searches match on.
    /// </summary>
    private ExpenseRecordRequestModel Expense(DateOnly date, int id = 0) => new()
    {
        Id = id, ExpenseDate = date, ExpenseTitle = "Filters", ExpenseType = ExpenseTypeOption.Maintenance,
        Amount = 1000, Tax = 50, PayeeName = "Payee " + _tag, PaymentMethod = "Cash"
    };

    [Fact]
    public async Task ExpenseType_SeedsDefaults_ThenCreateListGetUpdateDelete()
    {
        // All expense types are removed straight from the database, so the GetAll call that
        // follows runs on an empty table and is expected to return five default types.
        await using (var db = fx.NewDbContext())
            await db.ExpenseTypes.ExecuteDeleteAsync();
        var seeded = await PostAsync<List<ExpenseTypeResponseModel>>("api/ExpenseType/GetAll", null);
        Assert.True(seeded.IsSuccess, seeded.Message);
        Assert.Equal(5, seeded.Data!.Count);
        Assert.Contains(seeded.Data, x => x.ExpenseTypeName == "Production Expense");

        var create = new ExpenseTypeRequestModel { ExpenseTypeName = "Tanks " + _tag };
        Assert.True((await PostAsync<ExpenseTypeResponseModel>("api/ExpenseType/Create", create)).IsSuccess);
        // Posting the same request a second time must be refused as a duplicate.
        Assert.Equal(EnumRespType.DuplicateRecord, (await PostAsync<ExpenseTypeResponseModel>("api/ExpenseType/Create", create)).Type);
        var row = Assert.Single(await PageAsync<ExpenseTypeResponseModel>("api/ExpenseType/getAllPaginated", _tag));
        Assert.StartsWith("EP-", row.ExpenseTypeCode);

        var update = new ExpenseTypeRequestModel { Id = row.Id, ExpenseTypeName = "Pipes " + _tag, Remark = "r" };
        Assert.True((await PostAsync<ExpenseTypeResponseModel>("api/ExpenseType/Update", update)).IsSuccess);
        var got = (await PostAsync<ExpenseTypeResponseModel>("api/ExpenseType/GetById", row.Id)).Data!;
        // The code given at creation survives an update that does not send it.
        Assert.Equal(("Pipes " + _tag, row.ExpenseTypeCode), (got.ExpenseTypeName, got.ExpenseTypeCode));

        Assert.True((await PostAsync<ExpenseTypeResponseModel>("api/ExpenseType/Delete", row.Id)).IsSuccess);
        Assert.Equal(EnumRespType.NotFound, (await PostAsync<ExpenseTypeResponseModel>("api/ExpenseType/GetById", row.Id)).Type);
    }

    [Fact]
    public async Task ExpenseRecord_CreateListGetUpdateDelete()
    {
        var date = DateOnly.FromDateTime(DateTime.Today);
        Assert.True((await PostAsync<ExpenseRecordResponseModel>("api/ExpenseRecord/Create", Expense(date))).IsSuccess);
        var row = Assert.Single(await PageAsync<ExpenseRecordResponseModel>("api/ExpenseRecord/getAllPaginated", _tag));
        // Total is amount plus tax, 1000 + 50 = 1050, and a new record starts as Draft.
        Assert.Equal((1050m, "Draft"), (row.TotalAmount, row.Status));

        var update = Expense(date, row.Id);
        update.Tax = 100;
        update.Status = "Paid";
        Assert.True((await PostAsync<ExpenseRecordResponseModel>("api/ExpenseRecord/Update", update)).IsSuccess);
        var got = (await PostAsync<ExpenseRecordResponseModel>("api/ExpenseRecord/GetById", row.Id)).Data!;
        // With tax raised to 100 the total becomes 1100, while the expense number stays the one
        // assigned at creation.
        Assert.Equal((row.ExpenseNo, 1100m, "Paid"), (got.ExpenseNo, got.TotalAmount, got.Status));

        Assert.True((await PostAsync<ExpenseRecordResponseModel>("api/ExpenseRecord/Delete", row.Id)).IsSuccess);
        Assert.Equal(EnumRespType.NotFound, (await PostAsync<ExpenseRecordResponseModel>("api/ExpenseRecord/GetById", row.Id)).Type);
    }

    [Fact]
    public async Task TwoExpensesOnOneDate_GetConsecutiveNumbers()
    {
        // A random date between 2001 and about 2020 makes it unlikely that rows from other runs
        // share its daily counter.
        var date = new DateOnly(2001, 1, 1).AddDays(Random.Shared.Next(7000));
        Assert.True((await PostAsync<ExpenseRecordResponseModel>("api/ExpenseRecord/Create", Expense(date))).IsSuccess);
        Assert.True((await PostAsync<ExpenseRecordResponseModel>("api/ExpenseRecord/Create", Expense(date))).IsSuccess);

        var numbers = (await PageAsync<ExpenseRecordResponseModel>("api/ExpenseRecord/getAllPaginated", _tag))
            .Select(x => x.ExpenseNo).Order().ToList();
        // Each number is EXP-, the date as yyyyMMdd, then at least four digits.
        Assert.All(numbers, n => Assert.Matches($"^EXP-{date:yyyyMMdd}\\d{{4,}}$", n));
        // Dropping the four-character prefix leaves date and serial as one integer, so two serials
        // issued in turn on the same date differ by exactly 1.
        Assert.Equal(long.Parse(numbers[0][4..]) + 1, long.Parse(numbers[1][4..]));
    }

    [Fact]
    public async Task InvalidExpense_IsAFailedResult_NotA500()
    {
        var request = Expense(DateOnly.FromDateTime(DateTime.Today));
        // An empty title must fail validation.
        request.ExpenseTitle = "";
        var reply = await Client.PostAsync<ExpenseRecordResponseModel>("api/ExpenseRecord/Create", request);
        // The raw reply is used here so the HTTP status can be checked as well as the result.
        Assert.NotEqual(System.Net.HttpStatusCode.InternalServerError, reply.Status);
        Assert.Equal((false, EnumRespType.ValidationError), (reply.Result!.IsSuccess, reply.Result.Type));
    }

    [Fact]
    public async Task AccountsReceivable_CreateListGetUpdateDelete()
    {
        // Total 1000 with 400 already paid.
        var request = new AccountsReceivableRequestModel { CustomerName = "Customer " + _tag, InvoiceNo = "X1", TotalAmount = 1000, PaidAmount = 400 };
        Assert.True((await PostAsync<AccountsReceivableResponseModel>("api/AccountsReceivable/Create", request)).IsSuccess);
        // GetAll takes the tag as its body and must return just this receivable.
        var row = Assert.Single((await PostAsync<List<AccountsReceivableResponseModel>>("api/AccountsReceivable/GetAll", _tag)).Data!);
        Assert.StartsWith("AR-", row.ArCode);
        // Remaining is 1000 - 400 = 600, with the status text used while part of the total is
        // still owed.
        Assert.Equal((600m, "တစိတ်တပိုင်း"), (row.RemainingAmount, row.Status));
        Assert.Single(await PageAsync<AccountsReceivableResponseModel>("api/AccountsReceivable/getAllPaginated", _tag));

        request.Id = row.Id;
        request.PaidAmount = 1000;
        Assert.True((await PostAsync<AccountsReceivableResponseModel>("api/AccountsReceivable/Update", request)).IsSuccess);
        var got = (await PostAsync<AccountsReceivableResponseModel>("api/AccountsReceivable/GetById", row.Id)).Data!;
        // Paying 1000 leaves 0 remaining and switches the status to a different text.
        Assert.Equal((0m, "ပေးပြီး"), (got.RemainingAmount, got.Status));

        Assert.True((await PostAsync<AccountsReceivableResponseModel>("api/AccountsReceivable/Delete", row.Id)).IsSuccess);
        Assert.Equal(EnumRespType.NotFound, (await PostAsync<AccountsReceivableResponseModel>("api/AccountsReceivable/GetById", row.Id)).Type);
    }
}
