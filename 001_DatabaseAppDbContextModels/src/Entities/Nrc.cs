/*
 * Maps to table nrc. CreateSchemaAsync fills NrcCode, NameEn and NameMm from each valid CSV line.
 */
namespace Database.AppDbContextModels;

public partial class Nrc
{
    public int Id { get; set; }
    public int? NrcCode { get; set; }
    public string NameEn { get; set; } = null!;
    public string NameMm { get; set; } = null!;
}
