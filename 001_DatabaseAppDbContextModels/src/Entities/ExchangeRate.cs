/*
 * Maps to table exchange_rate. It has CreatedBy and ModifiedDate but no ModifiedBy column.
 */
namespace Database.AppDbContextModels;

public partial class ExchangeRate
{
    public int Id { get; set; }
    public string CurrencyFrom { get; set; } = null!;
    public string CurrencyTo { get; set; } = null!;
    /// <summary>
    /// The decimal convention stores this as decimal(18,2), so a rate such as 0.0125 cannot keep
    /// its last two digits.
    /// </summary>
    public decimal Rate { get; set; }
    public DateOnly StartDate { get; set; }
    public DateOnly? EndDate { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
