/*
 * Tests sale invoices through the API against master rows arranged directly in the database.
 * ArrangeAsync inserts a village, agent, unit, product and its stock balance, each named with a
 * fresh tag, and returns their ids; Invoice builds requests from those ids. Stock is read straight
 * from the database after each call, so the tests check that creating, updating and deleting
 * invoices move the product's balance and that refused requests leave it untouched.
 */
using Database.AppDbContextModels;
using Domain.Features.SalesFeatures.SaleInvoiceFeatures;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Models;

namespace Api.Tests;

[Collection("api")]
public class SaleInvoiceTests(ApiFixture fx) : IAsyncLifetime
{
    /// <summary>
    /// Static, so one signed-in user serves all tests of the class.
    /// </summary>
    private static SignedInUser? _user;
    private HttpClient Client => _user!.Client;
    /// <summary>
    /// Computed once, when the class is first used.
    /// </summary>
    private static readonly DateOnly Yesterday = DateOnly.FromDateTime(DateTime.Today.AddDays(-1));

    public async Task InitializeAsync() => _user ??= await fx.CreateUserAndSignInAsync();
    public Task DisposeAsync() => Task.CompletedTask;

    private record Masters(int VillageId, int AgentId, int ProductId, string Tag);

    /// <summary>Village, agent, product (with unit) and its stock balance, arranged in the database.</summary>
    private async Task<Masters> ArrangeAsync(decimal stock)
    {
        // The tag makes every code and name unique, and ListAsync later searches by the product
        // code built from it.
        var tag = Guid.NewGuid().ToString("N")[..8];
        await using var db = fx.NewDbContext();
        var now = DateTime.Now;
        var village = new TownshipList { VillageCode = "V" + tag, Name = "Village " + tag, TownshipName = "Town " + tag, CreatedDate = now };
        var agent = new AgentSetup { AgentCode = "A" + tag, AgentName = "Agent " + tag, CreatedDate = now };
        var unit = new ProductUnit { UnitCode = "U" + tag, UnitName = "Bottle " + tag, Symbol = "b", Type = "PRODUCT", CreatedDate = now };
        db.AddRange(village, agent, unit);
        // Saved before the product is built so unit.Id holds the generated key the product refers
        // to.
        await db.SaveChangesAsync();
        var product = new PurifiedWaterProduct { ProductCode = "P" + tag, ProductName = "Water " + tag, UnitId = unit.Id, ActiveFg = true, CreatedDate = now };
        db.Add(product);
        // Saved again so product.Id exists for the stock balance row.
        await db.SaveChangesAsync();
        db.Add(new ProductStockBalance { ProductId = product.Id, CurrentBalance = stock, CreatedDate = now });
        await db.SaveChangesAsync();
        return new Masters(village.Id, agent.Id, product.Id, tag);
    }

    /// <summary>
    /// Unit price is fixed at 500, so an invoice's amount is qty × 500.
    /// </summary>
    private static SaleInvoiceRequestModel Invoice(Masters m, DateOnly date, decimal qty, int id = 0) => new()
    {
        Id = id, InvoiceDate = date, VillageId = m.VillageId, AgentId = m.AgentId, ProductId = m.ProductId,
        Qty = qty, UnitPrice = 500, PaymentMethod = "Cash", PaymentStatus = "Unpaid"
    };

    private async Task<Result<SaleInvoiceResponseModel>> PostAsync(string action, object payload)
        => (await Client.PostAsync<SaleInvoiceResponseModel>($"api/SaleInvoice/{action}", payload)).Result!;

    private async Task<List<SaleInvoiceResponseModel>> ListAsync(string search)
    {
        var reply = await Client.PostAsync<PagingResponse<SaleInvoiceResponseModel>>("api/SaleInvoice/getAllPaginated",
            new SaleInvoiceListRequestModel { PageSetting = new() { SearchValue = search, PageSize = 50 } });
        Assert.True(reply.Result!.IsSuccess, reply.Result.Message);
        return reply.Result.Data!.DataList;
    }

    /// <summary>
    /// A fresh context reads the stored balance instead of a tracked entity; SingleAsync fails
    /// unless exactly one balance row exists for the product.
    /// </summary>
    private async Task<decimal> StockAsync(int productId)
    {
        await using var db = fx.NewDbContext();
        return await db.ProductStockBalances.Where(x => x.ProductId == productId).Select(x => x.CurrentBalance).SingleAsync();
    }

    [Fact]
    public async Task SaleInvoice_CreateListGetUpdateDelete_MovesStock_AndDeleteRestoresIt()
    {
        var m = await ArrangeAsync(stock: 10);
        Assert.True((await PostAsync("Create", Invoice(m, Yesterday, 2))).IsSuccess);
        // 10 in stock less 2 sold leaves 8.
        Assert.Equal(8m, await StockAsync(m.ProductId));

        var row = Assert.Single(await ListAsync("P" + m.Tag));
        // Amount is 2 × 500 = 1000, and each name comes from the master rows joined to the
        // invoice.
        Assert.Equal(("Village " + m.Tag, "Town " + m.Tag, "Agent " + m.Tag, "Water " + m.Tag, "Bottle " + m.Tag, 1000m),
            (row.VillageName, row.TownshipName, row.AgentName, row.ProductName, row.UnitName, row.Amount));

        var update = Invoice(m, Yesterday, 4, row.Id);
        update.Deposit = 500;
        update.PaymentStatus = "Paid";
        Assert.True((await PostAsync("Update", update)).IsSuccess);
        // Raising the quantity from 2 to 4 leaves 10 - 4 = 6, so the update replaces the first
        // deduction instead of adding to it.
        Assert.Equal(6m, await StockAsync(m.ProductId));
        var got = (await PostAsync("GetById", row.Id)).Data!;
        // Amount is 4 × 500 = 2000 and balance 2000 - 500 deposit = 1500, while the invoice number
        // stays the same.
        Assert.Equal((row.InvoiceNo, 2000m, 1500m, "Paid"), (got.InvoiceNo, got.Amount, got.Balance, got.PaymentStatus));

        Assert.True((await PostAsync("Delete", row.Id)).IsSuccess);
        // Delete returns all 4 units, back to the arranged 10.
        Assert.Equal(10m, await StockAsync(m.ProductId));
        Assert.Equal(EnumRespType.NotFound, (await PostAsync("GetById", row.Id)).Type);
    }

    [Fact]
    public async Task TwoInvoicesOnOneDate_GetConsecutiveNumbers()
    {
        var m = await ArrangeAsync(stock: 10);
        // A random date keeps the daily counter unlikely to have been used by another run.
        var date = new DateOnly(2001, 1, 1).AddDays(Random.Shared.Next(7000));
        Assert.True((await PostAsync("Create", Invoice(m, date, 1))).IsSuccess);
        Assert.True((await PostAsync("Create", Invoice(m, date, 1))).IsSuccess);

        var numbers = (await ListAsync("P" + m.Tag)).Select(x => x.InvoiceNo).Order().ToList();
        Assert.All(numbers, n => Assert.Matches($"^INV-{date:yyyyMMdd}\\d{{4,}}$", n));
        // Removing "INV-" leaves date and serial as one integer; the second invoice must be
        // exactly one higher.
        Assert.Equal(long.Parse(numbers[0][4..]) + 1, long.Parse(numbers[1][4..]));
    }

    [Fact]
    public async Task InvalidInvoice_IsAFailedResult_NotA500()
    {
        var m = await ArrangeAsync(stock: 2);
        var badStatus = Invoice(m, Yesterday, 1);
        // A payment status outside the accepted values.
        badStatus.PaymentStatus = "Later";

        foreach (var request in new[] { badStatus, Invoice(m, Yesterday, 3) /* more than the stock */ })
        {
            var reply = await Client.PostAsync<SaleInvoiceResponseModel>("api/SaleInvoice/Create", request);
            Assert.NotEqual(System.Net.HttpStatusCode.InternalServerError, reply.Status);
            Assert.Equal((false, EnumRespType.ValidationError), (reply.Result!.IsSuccess, reply.Result.Type));
        }
        // Neither refused create may change the stock of 2.
        Assert.Equal(2m, await StockAsync(m.ProductId));
    }
}
