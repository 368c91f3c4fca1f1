/*
 * Gives Entity Framework Core a unit of work over the application's tables, with one queryable,
 * trackable set per entity type, covering inventory, raw-material purchasing, production, sales,
 * expenses, staff and payroll, and users. Callers query or add through a set, and SaveChanges on
 * the same context instance writes every tracked change together. The class is partial, so more
 * members can be declared in other partial declarations of it.
 */
using Microsoft.EntityFrameworkCore;

namespace Database.AppDbContextModels;

public partial class AppDbContext : DbContext
{
    /// <summary>
    /// Passes no options, so the database provider and connection must be configured on the context
    /// itself, for example in an OnConfiguring override, before the first query or save.
    /// </summary>
    public AppDbContext()
    {
    }

    /// <summary>
    /// Used when options are built outside the context, as AddDbContext does for dependency
    /// injection; the options are handed to the base DbContext unchanged.
    /// </summary>
    public AppDbContext(DbContextOptions<AppDbContext> options)
        : base(options)
    {
    }

    /// <summary>
    /// When a context is constructed, DbContext finds every public DbSet property with a setter and
    /// assigns it a set. The virtual modifier lets test doubles override the sets.
    /// </summary>
    public virtual DbSet<AccountsReceivable> AccountsReceivables { get; set; }

    public virtual DbSet<AgentSetup> AgentSetups { get; set; }

    public virtual DbSet<AttendanceBonusSetting> AttendanceBonusSettings { get; set; }

    public virtual DbSet<Category> Categories { get; set; }

    public virtual DbSet<EmergencyContact> EmergencyContacts { get; set; }

    public virtual DbSet<ExchangeRate> ExchangeRates { get; set; }

    public virtual DbSet<ExpenseDailyCounter> ExpenseDailyCounters { get; set; }

    public virtual DbSet<ExpenseRecord> ExpenseRecords { get; set; }

    public virtual DbSet<ExpenseType> ExpenseTypes { get; set; }

    public virtual DbSet<FinishedGoodsProduction> FinishedGoodsProductions { get; set; }

    public virtual DbSet<Nrc> Nrcs { get; set; }

    public virtual DbSet<Position> Positions { get; set; }

    public virtual DbSet<PricingTerm> PricingTerms { get; set; }

    public virtual DbSet<Product> Products { get; set; }

    public virtual DbSet<ProductManualDamage> ProductManualDamages { get; set; }

    public virtual DbSet<ProductStockBalance> ProductStockBalances { get; set; }

    public virtual DbSet<ProductUnit> ProductUnits { get; set; }

    public virtual DbSet<ProductionRmConsumption> ProductionRmConsumptions { get; set; }

    public virtual DbSet<PurifiedWaterProduct> PurifiedWaterProducts { get; set; }

    public virtual DbSet<RawMaterial> RawMaterials { get; set; }

    public virtual DbSet<RefreshToken> RefreshTokens { get; set; }

    public virtual DbSet<RmAdjustment> RmAdjustments { get; set; }

    public virtual DbSet<RmAdjustmentReplacement> RmAdjustmentReplacements { get; set; }

    public virtual DbSet<RmManualDamage> RmManualDamages { get; set; }

    public virtual DbSet<RmPurchase> RmPurchases { get; set; }

    public virtual DbSet<RmPurchaseItem> RmPurchaseItems { get; set; }

    public virtual DbSet<RmPurchaseReceipt> RmPurchaseReceipts { get; set; }

    public virtual DbSet<RmStockBalance> RmStockBalances { get; set; }

    public virtual DbSet<RmStockLedger> RmStockLedgers { get; set; }

    public virtual DbSet<RmWithdrawal> RmWithdrawals { get; set; }

    public virtual DbSet<SaleInvoice> SaleInvoices { get; set; }

    public virtual DbSet<SaleInvoiceDailyCounter> SaleInvoiceDailyCounters { get; set; }

    public virtual DbSet<SerialTracker> SerialTrackers { get; set; }

    /// <summary>
    /// The property shares its entity type's name; C# reads Staff as the type in the generic
    /// argument and as this property in member access.
    /// </summary>
    public virtual DbSet<Staff> Staff { get; set; }

    public virtual DbSet<StaffAdvanceRepayment> StaffAdvanceRepayments { get; set; }

    public virtual DbSet<StaffAttendance> StaffAttendances { get; set; }

    public virtual DbSet<StaffAuditLog> StaffAuditLogs { get; set; }

    public virtual DbSet<StaffBenefit> StaffBenefits { get; set; }

    public virtual DbSet<StaffDeduction> StaffDeductions { get; set; }

    public virtual DbSet<StaffJobHistory> StaffJobHistories { get; set; }

    public virtual DbSet<StaffPayroll> StaffPayrolls { get; set; }

    public virtual DbSet<StaffSalaryAdvance> StaffSalaryAdvances { get; set; }

    public virtual DbSet<Supplier> Suppliers { get; set; }

    public virtual DbSet<SupplierSupplyCategory> SupplierSupplyCategories { get; set; }

    public virtual DbSet<TownshipList> TownshipLists { get; set; }

    public virtual DbSet<User> Users { get; set; }
}
