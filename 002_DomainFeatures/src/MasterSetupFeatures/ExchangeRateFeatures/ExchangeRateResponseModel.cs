namespace Domain.Features.MasterSetupFeatures.ExchangeRateFeatures;

/// <summary>
/// Shapes an exchange rate for clients, including DelFg and the creation timestamp. Currency
/// strings default to empty rather than null.
/// </summary>
public class ExchangeRateResponseModel
{
    public int Id { get; set; }

    public string CurrencyFrom { get; set; } = string.Empty;

    public string CurrencyTo { get; set; } = string.Empty;

    public decimal Rate { get; set; }

    public DateOnly StartDate { get; set; }

    public DateOnly? EndDate { get; set; }

    public string? Remark { get; set; }

    public bool DelFg { get; set; }

    public DateTime CreatedDate { get; set; }
}
