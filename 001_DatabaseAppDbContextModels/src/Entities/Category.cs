/*
 * Maps to table category. PurifiedWaterProduct refers here through CategoryId, and WithMany() is
 * called with no navigation, so this side holds no collection back.
 */
namespace Database.AppDbContextModels;

public partial class Category
{
    public int Id { get; set; }
    public string CateCode { get; set; } = null!;
    public string Name { get; set; } = null!;
    public string Type { get; set; } = null!;
    public string? Description { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
