/*
 * Maps to table position. It uses DelFlg and UpdatedDate where most entities use DelFg and
 * ModifiedDate.
 */
namespace Database.AppDbContextModels;

public partial class Position
{
    public int Id { get; set; }
    public string PositionName { get; set; } = null!;
    public string? Remark { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime? UpdatedDate { get; set; }
    public bool DelFlg { get; set; }
}
