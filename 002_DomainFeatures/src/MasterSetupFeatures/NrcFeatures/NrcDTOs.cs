/*
 * Defines the response shapes for NRC lookups plus the township request. The display strings are
 * computed properties, derived from the other fields each time they are read.
 */
namespace Domain.Features.MasterSetupFeatures.NrcFeatures;

public class NrcStateCodeResponseModel
{
    public int Code { get; set; }

    public string CodeText => Code.ToString();

    /// <summary>
    /// Appends a slash to the code, so a Code of 12 yields "12/".
    /// </summary>
    public string DisplayText => $"{Code}/";
}

public class NrcTownshipResponseModel
{
    public int Id { get; set; }

    public int StateCode { get; set; }

    public string TownshipCode { get; set; } = string.Empty;

    public string TownshipNameMyanmar { get; set; } = string.Empty;

    /// <summary>
    /// Falls back to TownshipCode alone when the Myanmar name is blank. For example, "ABC" with an
    /// empty name gives "ABC"; with a name it gives "ABC - name".
    /// </summary>
    public string DisplayText => string.IsNullOrWhiteSpace(TownshipNameMyanmar)
        ? TownshipCode
        : $"{TownshipCode} - {TownshipNameMyanmar}";
}

public class NrcTypeResponseModel
{
    public string Code { get; set; } = string.Empty;

    public string NameMyanmar { get; set; } = string.Empty;

    /// <summary>
    /// Joins Code and NameMyanmar with a single space rather than the township's " - ". Falls back
    /// to Code when the name is blank.
    /// </summary>
    public string DisplayText => string.IsNullOrWhiteSpace(NameMyanmar)
        ? Code
        : $"{Code} {NameMyanmar}";
}

public class NrcTownshipRequestModel
{
    public int StateCode { get; set; }
}

public class NrcLookupResponseModel
{
    public List<NrcStateCodeResponseModel> StateCodes { get; set; } = new();

    public List<NrcTypeResponseModel> Types { get; set; } = new();
}
