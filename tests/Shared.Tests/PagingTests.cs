/*
 * Checks the shared query helpers on an in-memory list: Search filters by text, Sort orders by a
 * named column, and ToPageResponse cuts a page while counting every match.
 */
using Shared;
using Shared.Extensions;

namespace Shared.Tests;

/// <summary>
/// The search, sort and paging rules every list endpoint applies to its query.
/// </summary>
public class PagingTests
{
    private record Row(string Code, string Name, int Qty);

    private static readonly IQueryable<Row> Rows = new[]
    {
        new Row("CAT0001", "Bottle cap", 5),
        new Row("CAT0002", "Label", 12),
        new Row("CAT0003", "Bottle 1L", 7),
        new Row("RM0004", "Preform", 3),
    }.AsQueryable();

    [Fact]
    public void Search_Sort_And_Page_Give_The_Requested_Slice_And_The_Full_Count()
    {
        // " Bottle " still matches both bottle rows despite its spaces; sorted by Qty descending
        // they are Bottle 1L (7) then Bottle cap (5), so page 2 of size 1 is Bottle cap.
        var setting = new PageSettingModel { SearchValue = " Bottle ", SortColumn = "Qty", SortColumnDirection = "desc", PageNo = 2, PageSize = 1 };

        var page = Rows.Search(setting, new[] { nameof(Row.Code), nameof(Row.Name) }).Sort(setting).ToPageResponse(setting);

        Assert.True(page.IsSuccess);
        Assert.Equal(2, page.Data!.TotalCount);
        Assert.Equal("Bottle cap", Assert.Single(page.Data.DataList).Name);
    }

    [Fact]
    public void Search_Is_Limited_To_The_Allowed_Columns_Or_The_Named_Column()
    {
        var byName = new PageSettingModel { SearchValue = "CAT" };
        Assert.Empty(Rows.Search(byName, new[] { nameof(Row.Name) }));
        // Only the codes contain "CAT", three of them.
        Assert.Equal(3, Rows.Search(byName, new[] { nameof(Row.Code) }).Count());

        // The lowercase column name still selects Qty, and "7" matches only the row with quantity
        // 7.
        var oneColumn = new PageSettingModel { SearchValue = "7", SearchColumn = "qty" };
        Assert.Equal("CAT0003", Assert.Single(Rows.Search(oneColumn, null)).Code);
    }

    [Fact]
    public void No_Setting_Gives_The_First_Page_Unfiltered()
    {
        var page = Rows.Search(null!, null).Sort(null!).ToPageResponse(null!);

        Assert.Equal(4, page.Data!.TotalCount);
        Assert.Equal(4, page.Data.DataList.Count);
        Assert.Equal("CAT0001", page.Data.DataList[0].Code);
    }
}
