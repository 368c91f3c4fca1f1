namespace Domain.Features.MasterSetupFeatures.ProductUnitFeatures;

/// <summary>
/// Short model for unit dropdowns.
/// </summary>
public class UnitLookupResponseModel
{
    public int Id { get; set; }

    public string UnitCode { get; set; } = string.Empty;

    public string UnitName { get; set; } = string.Empty;

    public string Symbol { get; set; } = string.Empty;

    /// <summary>
    /// Display text combining UnitName and Symbol for dropdown display
    /// </summary>
    public string DisplayText => $"{UnitName} ({Symbol})";
}
