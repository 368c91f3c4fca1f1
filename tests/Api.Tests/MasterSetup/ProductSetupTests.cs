/*
 * Exercises the master-setup API for categories, units, raw materials, purified water products and
 * pricing terms, using the helpers of MasterSetupTestBase to create rows, search lists and expect
 * either success or a given refusal type. Most tests pass RoundTrip a controller name, a search
 * term, a create request, a function that builds the update request from the listed row, and a
 * predicate the updated row must meet. Create requests leave the code fields empty, so the
 * asserted prefixes and the distinctness check concern codes the server assigns. Dependent rows
 * such as units, raw materials and products are built on categories made in the same test.
 */
using Domain.Features.MasterSetupFeatures.CategoryFeatures;
using Domain.Features.MasterSetupFeatures.PricingTermFeatures;
using Domain.Features.MasterSetupFeatures.ProductUnitFeatures;
using Domain.Features.MasterSetupFeatures.PurifiedWaterProductFeatures;
using Domain.Features.MasterSetupFeatures.RawMaterialFeatures;
using Shared;
using Xunit;

namespace Api.Tests;

/// <summary>Categories, units, raw materials, products and their pricing terms.</summary>
[Collection("api")]
public class ProductSetupTests : MasterSetupTestBase
{
    public ProductSetupTests(ApiFixture fixture) : base(fixture) { }

    [Fact]
    public async Task Category_round_trip_with_generated_code()
    {
        var name = Unique("cat");
        var row = await RoundTrip<CategoryResponseModel>("Category", name,
            new CategoryRequestModel { Name = name, Type = "RAW" },
            r => new CategoryRequestModel { Id = r.Id, CateCode = r.CateCode, Name = name + " v2", Type = r.Type },
            r => r.Name == name + " v2");
        // CateCode was never set in the create request, so this prefix shows the server generated
        // it.
        Assert.StartsWith("CAT", row.CateCode);
    }

    [Fact]
    public async Task Product_unit_round_trip_with_generated_code()
    {
        var name = Unique("unit");
        var row = await RoundTrip<ProductUnitResponseModel>("ProductUnits", name,
            new ProductUnitRequestModel { UnitName = name, Symbol = "u", Type = "PRODUCT" },
            r => new ProductUnitRequestModel { Id = r.Id, UnitCode = r.UnitCode, UnitName = r.UnitName, Symbol = "u2", Type = r.Type },
            r => r.Symbol == "u2");
        Assert.StartsWith("PU", row.UnitCode);
    }

    [Fact]
    public async Task Raw_material_round_trip_lists_category_and_unit_names()
    {
        var category = await NewCategoryAsync("RAW");
        var unit = await NewUnitAsync("RAW", category.Id);
        var name = Unique("rm");
        var row = await RoundTrip<RawMaterialResponseModel>("RawMaterial", name,
            new RawMaterialRequestModel { Name = name, CategoryId = category.Id, UnitId = unit.Id, MinStockLevel = 5 },
            r => new RawMaterialRequestModel { Id = r.Id, RmCode = r.RmCode, Name = r.Name, CategoryId = r.CategoryId, UnitId = r.UnitId, MinStockLevel = 9 },
            r => r.MinStockLevel == 9);
        Assert.StartsWith("RM", row.RmCode);
        // Comparing tuples checks in one assertion that the list resolves both foreign keys to the
        // names of the category and unit made above.
        Assert.Equal((category.Name, unit.UnitName), (row.CategoryName, row.UnitName));
    }

    [Fact]
    public async Task Raw_material_update_keeps_the_generated_code()
    {
        var category = await NewCategoryAsync("RAW");
        var name = Unique("rm");
        // Created with only a name and a category, no unit.
        await Ok<RawMaterialResponseModel>("api/RawMaterial/Create", new RawMaterialRequestModel { Name = name, CategoryId = category.Id });
        var row = Assert.Single(await Find<RawMaterialResponseModel>("RawMaterial", name));

        // An update that does not carry the code.
        await Ok<RawMaterialResponseModel>("api/RawMaterial/Update", new RawMaterialRequestModel { Id = row.Id, Name = name, CategoryId = category.Id, Remark = "v2" });

        // GetById takes the bare id as its body; the code must still equal the one the list showed
        // before the update.
        Assert.Equal(row.RmCode, (await Ok<RawMaterialResponseModel>("api/RawMaterial/GetById", row.Id))!.RmCode);
    }

    [Fact]
    public async Task Concurrent_creates_get_distinct_serial_codes()
    {
        await NewCategoryAsync("RAW");
        var names = Enumerable.Range(0, 8).Select(_ => Unique("cc")).ToList();
        // Eight creates run at once through Task.WhenAll and each must succeed, so the server has
        // to assign codes under concurrent requests.
        await Task.WhenAll(names.Select(name => Ok<CategoryResponseModel>("api/Category/Create", new CategoryRequestModel { Name = name, Type = "RAW" })));

        var codes = new List<string>();
        foreach (var name in names)
            codes.Add(Assert.Single(await Find<CategoryResponseModel>("Category", name)).CateCode);
        // Each name was found exactly once above; if any two creates had received the same code,
        // the distinct count would fall below 8.
        Assert.Equal(names.Count, codes.Distinct().Count());
    }

    [Fact]
    public async Task Product_round_trip_lists_category_and_unit_names()
    {
        var category = await NewCategoryAsync("PRODUCT");
        var unit = await NewUnitAsync("PRODUCT", category.Id);
        var name = Unique("water");
        var row = await RoundTrip<PurifiedWaterProductResponseModel>("PurifiedWaterProduct", name,
            new PurifiedWaterProductRequestModel { ProductName = name, CategoryId = category.Id, UnitId = unit.Id },
            r => new PurifiedWaterProductRequestModel { Id = r.Id, ProductCode = r.ProductCode, ProductName = r.ProductName, CategoryId = r.CategoryId, UnitId = r.UnitId, Remark = "v2" },
            r => r.Remark == "v2");
        Assert.StartsWith("WP", row.ProductCode);
        Assert.Equal((category.Name, unit.UnitName), (row.CategoryName, row.UnitName));
    }

    [Fact]
    public async Task New_product_is_in_the_lookup()
    {
        var category = await NewCategoryAsync("PRODUCT");
        var name = Unique("water");
        await Ok<PurifiedWaterProductResponseModel>("api/PurifiedWaterProduct/Create",
            new PurifiedWaterProductRequestModel { ProductName = name, CategoryId = category.Id });

        // The lookup endpoint takes an empty object as its body.
        var lookup = await Ok<List<ProductLookupResponseModel>>("api/PurifiedWaterProduct/lookup", new { });
        // Assert.Single with a predicate fails if the new product appears zero or several times;
        // the one match must carry its category's name.
        Assert.Equal(category.Name, Assert.Single(lookup!, x => x.ProductName == name).CategoryName);
    }

    [Fact]
    public async Task Pricing_term_round_trip()
    {
        // This unit has no category, and the product below has none either, so a pricing term
        // needs only a product and a unit.
        var unit = await NewUnitAsync("PRODUCT");
        var name = Unique("water");
        await Ok<PurifiedWaterProductResponseModel>("api/PurifiedWaterProduct/Create",
            new PurifiedWaterProductRequestModel { ProductName = name, UnitId = unit.Id });
        var product = Assert.Single(await Find<PurifiedWaterProductResponseModel>("PurifiedWaterProduct", name));

        var term = new PricingTermRequestModel { ProductId = product.Id, UnitId = unit.Id, RetailPrice = 500, EffectiveDate = new DateOnly(2024, 1, 1) };
        // The list is searched by the product's name, so the pricing term must be findable through
        // the name of its product.
        var row = await RoundTrip<PricingTermResponseModel>("PricingTerm", name, term,
            r => new PricingTermRequestModel { Id = r.Id, ProductId = r.ProductId, UnitId = r.UnitId, RetailPrice = 600, EffectiveDate = r.EffectiveDate, ModifiedBy = 1 },
            r => r.RetailPrice == 600);
        Assert.Equal(unit.UnitName, row.UnitName);
    }

    [Fact]
    public async Task Unit_takes_only_a_category_of_its_own_type()
    {
        var category = await NewCategoryAsync("RAW");
        // A PRODUCT unit placed under a RAW category must be refused with ValidationError.
        await Refused<ProductUnitResponseModel>("api/ProductUnits/Create",
            new ProductUnitRequestModel { UnitName = Unique("unit"), Symbol = "u", Type = "PRODUCT", CategoryId = category.Id },
            EnumRespType.ValidationError);

        var unit = await NewUnitAsync("RAW", category.Id);
        Assert.Equal(category.Name, unit.CategoryName);
        // The type-filtered dropdown takes the bare string "RAW" as its body, while the general
        // lookup takes an empty object.
        Assert.Contains((await Ok<List<UnitLookupResponseModel>>("api/ProductUnits/GetDropdownListByType", "RAW"))!, x => x.Id == unit.Id);
        Assert.Contains((await Ok<List<UnitLookupResponseModel>>("api/ProductUnits/lookup", new { }))!, x => x.Id == unit.Id);
        Assert.Contains((await Ok<List<CategoryResponseModel>>("api/Category/GetDropdownListByType", "RAW"))!, x => x.Id == category.Id);
        // The RAW category must be absent from the PRODUCT list, so the dropdown filters by type
        // instead of listing every category.
        Assert.DoesNotContain((await Ok<List<CategoryResponseModel>>("api/Category/GetDropdownListByType", "PRODUCT"))!, x => x.Id == category.Id);
    }

    [Fact]
    public async Task Duplicate_category_and_raw_material_names_are_refused()
    {
        var category = await NewCategoryAsync("RAW");
        // Only the letter case differs from the existing name, so the duplicate check has to
        // ignore case.
        await Refused<CategoryResponseModel>("api/Category/Create",
            new CategoryRequestModel { Name = category.Name.ToUpper(), Type = "RAW" }, EnumRespType.DuplicateRecord);

        var name = Unique("rm");
        // A raw material can be created with a name alone.
        await Ok<RawMaterialResponseModel>("api/RawMaterial/Create", new RawMaterialRequestModel { Name = name });
        // The same name padded with spaces is refused too, so names are compared after trimming.
        await Refused<RawMaterialResponseModel>("api/RawMaterial/Create",
            new RawMaterialRequestModel { Name = " " + name + " " }, EnumRespType.DuplicateRecord);
    }
}
