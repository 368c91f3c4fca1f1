using Microsoft.EntityFrameworkCore;

namespace Database.AppDbContextModels;

/// <summary>
/// The schema: created from the model when the database has no tables yet (the API start calls this),
/// then the NRC reference rows (Data/nrc.csv) are added while the nrc table is empty.
/// Receipts keep no foreign-key constraint to their purchase item: RmPurchaseService.Update hard-deletes
/// an item that the request no longer holds and its receipts stay (the constraint's cascade would delete them).
/// </summary>
public partial class AppDbContext
{
    public async Task CreateSchemaAsync()
    {
        if (await Database.EnsureCreatedAsync())
            await Database.ExecuteSqlRawAsync("ALTER TABLE rm_purchase_receipt DROP FOREIGN KEY fk_rm_purchase_receipt_rm_purchase_item_purchase_item_id");
        if (await Nrcs.AnyAsync()) return;

        using var stream = typeof(AppDbContext).Assembly.GetManifestResourceStream("Database.Data.nrc.csv")!;
        using var reader = new StreamReader(stream);
        while (await reader.ReadLineAsync() is { } line)
        {
            var parts = line.Split(',');
            if (parts.Length != 3 || !int.TryParse(parts[0], out var stateCode)) continue;
            Nrcs.Add(new Nrc { NrcCode = stateCode, NameEn = parts[1].Trim(), NameMm = parts[2].Trim() });
        }
        await SaveChangesAsync();
    }
}
