/*
 * Holds the validated input for creating or updating an exchange rate, with data-annotation rules
 * on the currency codes, the rate and the start date.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.MasterSetupFeatures.ExchangeRateFeatures;

/// <summary>
/// Omitted currencies default to USD and MMK; CreatedBy is the user id, stamped on save.
/// </summary>
public class ExchangeRateRequestModel
{
    public int Id { get; set; }

    /// <summary>
    /// Currency codes allow at most 10 characters. Each validation message is written in Myanmar.
    /// </summary>
    [Required(ErrorMessage = "မူရင်းငွေကြေး (Currency From) ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
    [StringLength(10, ErrorMessage = "မူရင်းငွေကြေးသည် စာလုံးရေ ၁၀ ထက် မကျော်လွန်ရပါ။")]
    public string CurrencyFrom { get; set; } = "USD";

    [Required(ErrorMessage = "ပြောင်းလဲမည့်ငွေကြေး (Currency To) ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
    [StringLength(10, ErrorMessage = "ပြောင်းလဲမည့်ငွေကြေးသည် စာလုံးရေ ၁၀ ထက် မကျော်လွန်ရပါ။")]
    public string CurrencyTo { get; set; } = "MMK";

    /// <summary>
    /// Required never fails on a non-nullable decimal, so a missing rate arrives as 0 and is
    /// rejected by Range instead. Range also rejects any positive rate below 0.01, for example
    /// 0.005.
    /// </summary>
    [Required(ErrorMessage = "ငွေလဲနှုန်း ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
    [Range(0.01, double.MaxValue, ErrorMessage = "ငွေလဲနှုန်းသည် ၀ ထက် ကြီးရပါမည်။")]
    public decimal Rate { get; set; }

    /// <summary>
    /// Required cannot fail on a non-nullable DateOnly either, so an omitted start date arrives as
    /// DateOnly.MinValue.
    /// </summary>
    [Required(ErrorMessage = "စတင်သည့်နေ့ ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
    public DateOnly StartDate { get; set; }

    public DateOnly? EndDate { get; set; }

    public string? Remark { get; set; }

    public int? CreatedBy { get; set; }
}
