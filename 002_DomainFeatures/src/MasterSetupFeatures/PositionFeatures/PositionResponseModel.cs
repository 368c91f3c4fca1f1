/*
 * Output shape for a position. It is filled by Mapster in the get methods and by GetQuery's
 * projection for paged lists, where DelFlg marks deleted rows when they are included.
 */
namespace Domain.Features.MasterSetupFeatures.PositionFeatures;

public class PositionResponseModel
{
    public int Id { get; set; }

    public string PositionName { get; set; } = string.Empty;

    public string? Remark { get; set; }

    public DateTime CreatedDate { get; set; }

    public DateTime? UpdatedDate { get; set; }

    public bool DelFlg { get; set; }
}
