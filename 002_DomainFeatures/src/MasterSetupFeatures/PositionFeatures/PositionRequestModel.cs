/*
 * Input for creating or updating a position. On create the service sets CreatedDate and DelFlg
 * itself; on update it restores CreatedDate and DelFlg and sets UpdatedDate.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.MasterSetupFeatures.PositionFeatures;

public class PositionRequestModel
{
    public int Id { get; set; }

    /// <summary>
    /// Names are limited to 100 characters. The service also rejects a name that matches another
    /// live position after trimming and lower-casing.
    /// </summary>
    [Required(ErrorMessage = "ရာထူးအမည် ထည့်သွင်းရန် လိုအပ်ပါသည်")]
    [StringLength(100, ErrorMessage = "ရာထူးအမည်သည် စာလုံးရေ ၁၀၀ ထက် မကျော်လွန်ရပါ။")]
    public string PositionName { get; set; } = string.Empty;

    public string? Remark { get; set; }

    public DateTime CreatedDate { get; set; }

    public DateTime? UpdatedDate { get; set; }

    public bool DelFlg { get; set; }
}
