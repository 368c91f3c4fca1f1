/*
 * Fixed expense type option strings, each one word ending in "Expense" with no space. All holds
 * the six values in declared order, with Other last.
 */
namespace Domain.Features.ExpenseFeatures.ExpenseRecordFeatures
{
    public static class ExpenseTypeOption
    {
        public const string Production = "ProductionExpense";
        public const string Selling = "SellingExpense";
        public const string Administrative = "AdministrativeExpense";
        public const string Transportation = "TransportationExpense";
        public const string Maintenance = "MaintenanceExpense";
        public const string Other = "OtherExpense";

        public static readonly string[] All = new[]
        {
            Production,
            Selling,
            Administrative,
            Transportation,
            Maintenance,
            Other
        };
    }
}
