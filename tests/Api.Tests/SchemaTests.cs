/*
 * Checks the schema the API start created: both daily counter tables must have exactly the named
 * columns with the date as primary key, and the NRC table must hold codes 1 to 14.
 */
using Microsoft.EntityFrameworkCore;

namespace Api.Tests;

/// <summary>The schema the API start created on the fixture's fresh database.</summary>
[Collection("api")]
public class SchemaTests(ApiFixture api)
{
    [Fact]
    public async Task Counter_Tables_Have_The_Columns_The_Services_SQL_Names_And_Nrc_Rows_Are_Seeded()
    {
        await using var db = api.NewDbContext();
        // The MySQL query joins table and column names and marks primary-key columns with " PK",
        // ordered so the list compares directly with the expected one.
        var columns = await db.Database.SqlQuery<string>($"""
            SELECT CONCAT(table_name, '.', column_name, IF(column_key = 'PRI', ' PK', '')) AS Value
            FROM information_schema.columns
            WHERE table_schema = DATABASE() AND table_name IN ('expense_daily_counter', 'sale_invoice_daily_counter')
            ORDER BY table_name, column_name
            """).ToListAsync();

        Assert.Equal(new[]
        {
            "expense_daily_counter.expense_date PK", "expense_daily_counter.last_number",
            "sale_invoice_daily_counter.invoice_date PK", "sale_invoice_daily_counter.last_number",
        }, columns);
        // NrcCode is nullable, so the expected range is cast to int? to match.
        Assert.Equal(Enumerable.Range(1, 14).Cast<int?>(), await db.Nrcs.Select(n => n.NrcCode).Distinct().OrderBy(c => c).ToListAsync());
    }
}
