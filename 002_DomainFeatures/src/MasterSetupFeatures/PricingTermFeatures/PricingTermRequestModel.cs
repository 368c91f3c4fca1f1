using Mapster;
using Shared;
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.MasterSetupFeatures.PricingTermFeatures;
/// <summary>
/// Request model for PricingTerm operations
/// </summary>
public class PricingTermRequestModel
{
    /// <summary>
    /// Gets or sets the pricing term identifier
    /// </summary>
    public int Id { get; set; }
    /// <summary>
    /// Gets or sets the product identifier
    /// </summary>
    [Range(1, int.MaxValue, ErrorMessage = "ထုတ်ကုန် ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
    public int ProductId { get; set; }
    /// <summary>
    /// Gets or sets the unit identifier
    /// </summary>
    [Range(1, int.MaxValue, ErrorMessage = "ယူနစ် ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
    public int UnitId { get; set; }
    /// <summary>
    /// Gets or sets the original price
    /// </summary>
    [Range(0, double.MaxValue, ErrorMessage = "မူရင်းဈေးသည် ၀ သို့မဟုတ် ၀ ထက် ကြီးရပါမည်။")]
    public decimal OriginalPrice { get; set; }
    /// <summary>
    /// Gets or sets the retail price
    /// </summary>
    [Range(0, double.MaxValue, ErrorMessage = "လက်လီဈေးသည် ၀ သို့မဟုတ် ၀ ထက် ကြီးရပါမည်။")]
    public decimal RetailPrice { get; set; }
    /// <summary>
    /// Gets or sets the wholesale price
    /// </summary>
    [Range(0, double.MaxValue, ErrorMessage = "လက်ကားဈေးသည် ၀ သို့မဟုတ် ၀ ထက် ကြီးရပါမည်။")]
    public decimal WholesalePrice { get; set; }
    /// <summary>
    /// Gets or sets the distribution price
    /// </summary>
    [Range(0, double.MaxValue, ErrorMessage = "ဖြန့်ချိဈေးသည် ၀ သို့မဟုတ် ၀ ထက် ကြီးရပါမည်။")]
    public decimal DistributionPrice { get; set; }
    /// <summary>
    /// Gets or sets the effective date
    /// </summary>
    [Required(ErrorMessage = "သတ်မှတ်နေ့စွဲ ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
    public DateOnly EffectiveDate { get; set; }
    /// <summary>
    /// Gets or sets the remark
    /// </summary>
    public string? Remark { get; set; }
    /// <summary>
    /// Gets or sets the created by user identifier
    /// </summary>
    public int CreatedBy { get; set; }
    /// <summary>
    /// Gets or sets the modified by user identifier
    /// </summary>
    public int? ModifiedBy { get; set; }
}

/// <summary>
/// Request model for PricingTerm list operations with pagination
/// </summary>
public class PricingTermListRequestModel
{
    /// <summary>
    /// Gets or sets the search keyword
    /// </summary>
    public string? SearchKeyword { get; set; }
    /// <summary>
    /// Gets or sets a value indicating whether to include deleted records
    /// </summary>
    public bool IncludeDeleted { get; set; } = false;
    /// <summary>
    /// Gets or sets the pagination settings
    /// </summary>
    public PageSettingModel PageSetting { get; set; } = new PageSettingModel();
}
