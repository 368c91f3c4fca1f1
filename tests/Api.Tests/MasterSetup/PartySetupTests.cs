/*
 * Runs create, read, update, search and delete checks for positions, villages, agents and
 * suppliers through the MasterSetupTestBase helpers. It also covers the rules on names, generated
 * codes, supply categories and deletion. Each test builds its names with Unique, so a search by
 * name finds only its own rows. When a record needs another one, such as an agent's village or a
 * supplier's categories, that record is created first and its id is read back by search.
 */
using Database.AppDbContextModels;
using Domain.Features.MasterSetupFeatures.AgentSetupFeatures;
using Domain.Features.MasterSetupFeatures.PositionFeatures;
using Domain.Features.MasterSetupFeatures.SupplierFeatures;
using Domain.Features.MasterSetupFeatures.TownshipListFeatures;
using Shared;
using Xunit;

namespace Api.Tests;

/// <summary>Positions, villages, agents and suppliers.</summary>
[Collection("api")]
public class PartySetupTests : MasterSetupTestBase
{
    public PartySetupTests(ApiFixture fixture) : base(fixture) { }

    [Fact]
    public async Task Position_round_trip()
    {
        var name = Unique("pos");
        // RoundTrip is given the controller name, the search text, a create request, a builder
        // that turns the read row into an update request, and a check the updated row must pass.
        await RoundTrip<PositionResponseModel>("Position", name,
            new PositionRequestModel { PositionName = name },
            r => new PositionRequestModel { Id = r.Id, PositionName = r.PositionName, CreatedDate = r.CreatedDate, Remark = "v2" },
            r => r.Remark == "v2");
    }

    [Fact]
    public async Task Village_round_trip_with_generated_code()
    {
        var name = Unique("village");
        // The returned row holds the values from creation, which is why DeliveryFee is still 0
        // after the update set 300.
        var row = await RoundTrip<TownshipListResponseModel>("TownshipList", name,
            new TownshipListRequestModel { Name = name, TownshipName = "Hlegu" },
            r => new TownshipListRequestModel { Id = r.Id, VillageCode = r.VillageCode, Name = r.Name, TownshipName = r.TownshipName, DeliveryFee = 300 },
            r => r.DeliveryFee == 300);
        // The API generates the village code, and it starts with V.
        Assert.StartsWith("V", row.VillageCode);
        Assert.Equal(0, row.DeliveryFee);
    }

    [Fact]
    public async Task Agent_round_trip_lists_village_name()
    {
        var village = Unique("village");
        await Ok<TownshipListResponseModel>("api/TownshipList/Create", new TownshipListRequestModel { Name = village, TownshipName = "Hlegu" });
        // The village is found by its unique name to get the id the agent refers to.
        var villageId = Assert.Single(await Find<TownshipListResponseModel>("TownshipList", village)).Id;

        var name = Unique("agent");
        var row = await RoundTrip<AgentSetupResponseModel>("AgentSetup", name,
            new AgentSetupRequestModel { AgentName = name, VillageId = villageId },
            r => new AgentSetupRequestModel { Id = r.Id, AgentName = r.AgentName, VillageId = r.VillageId, Phone = "09-1" },
            r => r.Phone == "09-1");
        Assert.StartsWith("AGT", row.AgentCode);
        // The agent row carries its village's name as well as the village id.
        Assert.Equal(village, row.VillageName);
    }

    [Fact]
    public async Task Supplier_round_trip_with_supply_categories()
    {
        // Two supplier categories exist so the update can swap one for the other.
        var category = await NewCategoryAsync("Supplier");
        var other = await NewCategoryAsync("Supplier");
        var name = Unique("sup");
        var row = await RoundTrip<SupplierResponseModel>("Supplier", name,
            new SupplierRequestModel { Name = name, SupplyCategoryIds = [category.Id] },
            r => new SupplierRequestModel { Id = r.Id, Name = r.Name, Phone = "09-2", SupplyCategoryIds = [other.Id] },
            r => r.Phone == "09-2" && r.SupplyCategories.Single().CategoryId == other.Id);
        Assert.StartsWith("SUP", row.SupplierCode);
        // As with the village, the returned row shows the state at creation, so it still holds the
        // first category.
        Assert.Equal(category.Id, row.SupplyCategories.Single().CategoryId);
    }

    [Fact]
    public async Task Supplier_update_restores_a_removed_supply_category()
    {
        var category = await NewCategoryAsync("Supplier");
        var other = await NewCategoryAsync("Supplier");
        var name = Unique("sup");
        await Ok<SupplierResponseModel>("api/Supplier/Create", new SupplierRequestModel { Name = name, SupplyCategoryIds = [category.Id] });
        var id = Assert.Single(await Find<SupplierResponseModel>("Supplier", name)).Id;

        // Updates the supplier to exactly the given categories and returns the stored category ids
        // sorted, so the comparison does not depend on the order the API lists them in.
        async Task<int[]> UpdateAsync(params int[] categoryIds)
        {
            await Ok<SupplierResponseModel>("api/Supplier/Update", new SupplierRequestModel { Id = id, Name = name, SupplyCategoryIds = [.. categoryIds] });
            return (await Ok<SupplierResponseModel>("api/Supplier/GetById", id))!.SupplyCategories.Select(c => c.CategoryId).Order().ToArray();
        }

        Assert.Equal([other.Id], await UpdateAsync(other.Id));
        // Dropping the first category and then asking for it again brings it back alongside the
        // other.
        Assert.Equal([category.Id, other.Id], await UpdateAsync(other.Id, category.Id));
    }

    [Fact]
    public async Task Supplier_delete_is_refused_while_a_purchase_uses_it()
    {
        var name = Unique("sup");
        await Ok<SupplierResponseModel>("api/Supplier/Create", new SupplierRequestModel { Name = name });
        var supplier = Assert.Single(await Find<SupplierResponseModel>("Supplier", name));
        // The purchase is written straight to the database and points at the supplier, so the
        // delete has a live reference to run into.
        var purchase = new RmPurchase
        {
            SupplierId = supplier.Id, PurchaseNo = Unique("PO"), PurchaseDate = new DateOnly(2024, 1, 1),
            PaymentCurrency = "MMK", Status = "Pending", CreatedDate = DateTime.Now
        };
        using (var db = Fixture.NewDbContext()) { db.RmPurchases.Add(purchase); await db.SaveChangesAsync(); }

        // While the purchase is not deleted, deleting the supplier is answered with
        // ValidationError, and the supplier is still listed.
        await Refused<SupplierResponseModel>("api/Supplier/Delete", supplier.Id, EnumRespType.ValidationError);
        Assert.Single(await Find<SupplierResponseModel>("Supplier", name));

        // Attaching the saved purchase, which now has its id, and setting DelFg makes SaveChanges
        // write only that change. A deleted purchase no longer blocks the supplier delete.
        using (var db = Fixture.NewDbContext()) { db.RmPurchases.Attach(purchase).Entity.DelFg = true; await db.SaveChangesAsync(); }
        await Ok<SupplierResponseModel>("api/Supplier/Delete", supplier.Id);
    }

    [Fact]
    public async Task Duplicate_position_agent_and_supplier_names_are_refused()
    {
        // One name is used for all three kinds. Each second create is refused as DuplicateRecord,
        // while the same name in a different kind is accepted.
        var name = Unique("dup");
        await Ok<PositionResponseModel>("api/Position/Create", new PositionRequestModel { PositionName = name });
        await Refused<PositionResponseModel>("api/Position/Create", new PositionRequestModel { PositionName = name }, EnumRespType.DuplicateRecord);
        await Ok<AgentSetupResponseModel>("api/AgentSetup/Create", new AgentSetupRequestModel { AgentName = name });
        await Refused<AgentSetupResponseModel>("api/AgentSetup/Create", new AgentSetupRequestModel { AgentName = name }, EnumRespType.DuplicateRecord);
        await Ok<SupplierResponseModel>("api/Supplier/Create", new SupplierRequestModel { Name = name });
        await Refused<SupplierResponseModel>("api/Supplier/Create", new SupplierRequestModel { Name = name }, EnumRespType.DuplicateRecord);
    }
}
