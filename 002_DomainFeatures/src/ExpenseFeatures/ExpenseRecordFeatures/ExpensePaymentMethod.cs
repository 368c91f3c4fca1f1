/*
 * Fixed payment method strings; All holds the three values Cash, Bank and Transfer in declared
 * order.
 */
namespace Domain.Features.ExpenseFeatures.ExpenseRecordFeatures
{
    public static class ExpensePaymentMethod
    {
        public const string Cash = "Cash";
        public const string Bank = "Bank";
        public const string Transfer = "Transfer";

        public static readonly string[] All = new[]
        {
            Cash,
            Bank,
            Transfer
        };
    }
}
