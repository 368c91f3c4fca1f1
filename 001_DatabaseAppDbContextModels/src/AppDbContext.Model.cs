using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;

namespace Database.AppDbContextModels;

/// <summary>
/// Model configuration: snake_case columns (EFCore.NamingConventions) and singular snake_case tables,
/// the names the services' own SQL uses (expense_daily_counter.expense_date, …); the keys and
/// foreign keys that the conventions cannot find from the property names.
/// </summary>
public partial class AppDbContext
{
    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        optionsBuilder.UseSnakeCaseNamingConvention();
    }

    // Amounts, prices, rates and quantities keep two decimals.
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        configurationBuilder.Properties<decimal>().HavePrecision(18, 2);
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<ExpenseDailyCounter>().HasKey(x => x.ExpenseDate);
        modelBuilder.Entity<SaleInvoiceDailyCounter>().HasKey(x => x.InvoiceDate);

        modelBuilder.Entity<PurifiedWaterProduct>().HasOne(x => x.Category).WithMany().HasForeignKey(x => x.CategoryId);
        modelBuilder.Entity<PurifiedWaterProduct>().HasOne(x => x.Unit).WithMany().HasForeignKey(x => x.UnitId);
        modelBuilder.Entity<RmAdjustmentReplacement>().HasOne(x => x.ReceivedByNavigation).WithMany().HasForeignKey(x => x.ReceivedBy);
        modelBuilder.Entity<RmPurchaseReceipt>().HasOne(x => x.ReceivedByNavigation).WithMany().HasForeignKey(x => x.ReceivedBy);
        modelBuilder.Entity<RmPurchaseItem>().HasMany(x => x.Receipts).WithOne().HasForeignKey(x => x.PurchaseItemId);

        modelBuilder.Entity<User>().HasIndex(x => x.Username).IsUnique();
        modelBuilder.Entity<User>().Property(x => x.Username).HasMaxLength(100);
        modelBuilder.Entity<SerialTracker>().HasIndex(x => x.Prefix).IsUnique();
        modelBuilder.Entity<SerialTracker>().Property(x => x.Prefix).HasMaxLength(50);

        foreach (var entity in modelBuilder.Model.GetEntityTypes())
            entity.SetTableName(Regex.Replace(entity.ClrType.Name, "(?<=[a-z0-9])([A-Z])", "_$1").ToLowerInvariant());
    }
}
