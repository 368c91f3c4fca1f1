/*
 * There is one row per ExpenseDate, because OnModelCreating makes that date the primary key.
 */
namespace Database.AppDbContextModels;

public partial class ExpenseDailyCounter
{
    public DateOnly ExpenseDate { get; set; }
    public int LastNumber { get; set; }
}
