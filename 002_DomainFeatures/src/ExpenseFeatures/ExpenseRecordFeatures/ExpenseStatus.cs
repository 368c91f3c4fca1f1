/*
 * Fixed expense status strings; All lists the three values Draft, Paid and Rejected in that order.
 */
namespace Domain.Features.ExpenseFeatures.ExpenseRecordFeatures
{
    public static class ExpenseStatus
    {
        public const string Draft = "Draft";
        public const string Paid = "Paid";
        public const string Rejected = "Rejected";

        public static readonly string[] All = new[]
        {
            Draft,
            Paid,
            Rejected
        };
    }
}
