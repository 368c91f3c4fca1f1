/*
 * Create and update payload for a raw material. Name is required and limited to 100 characters,
 * MinStockLevel must fall within a range that starts at zero, and category, unit and remark are
 * optional.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.MasterSetupFeatures.RawMaterialFeatures
{
    public class RawMaterialRequestModel
    {
        #region Public Properties

        public int Id { get; set; }
        [Required(ErrorMessage = "ကုန်ကြမ်း နံပါတ် ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
        [StringLength(50, ErrorMessage = "ကုန်ကြမ်း နံပါတ် သည် စာလုံးရေ ၅၀ ထက် မကျော်လွန်ရပါ။")]
        public string RmCode { get; set; } = "XXX";

        [Required(ErrorMessage = "ကုန်ကြမ်းအမည် ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
        [StringLength(100, ErrorMessage = "ကုန်ကြမ်းအမည် သည် စာလုံးရေ ၁၀၀ ထက် မကျော်လွန်ရပါ။")]
        public string Name { get; set; } = string.Empty;


        public int? CategoryId { get; set; }

        public int? UnitId { get; set; }

        [Range(0, 9999999999.999999, ErrorMessage = "အနည်းဆုံးလက်ကျန် သည် ၁ ထက် ငယ်များမရပါ။")]
        public decimal MinStockLevel { get; set; }

        public string? Remark { get; set; }


        public int CreatedBy { get; set; }
        public int? ModifiedBy { get; set; }
        #endregion
    }
}
