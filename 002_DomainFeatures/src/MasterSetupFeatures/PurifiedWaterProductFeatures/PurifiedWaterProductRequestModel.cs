/*
 * Create and update payload for a purified-water product. The validation attributes make the code
 * and the name required, with limits of 50 and 150 characters. Category, unit and remark are
 * optional, and the caller supplies the audit user ids.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.MasterSetupFeatures.PurifiedWaterProductFeatures
{
    public class PurifiedWaterProductRequestModel
    {
        #region Public Properties

        public int Id { get; set; }

        [Required(ErrorMessage = "ထုတ်ကုန် အမှတ် ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
        [StringLength(50, ErrorMessage = "ထုတ်ကုန် အမှတ် သည် စာလုံးရေ ၅၀ ထက် မကျော်လွန်ရပါ။")]
        public string ProductCode { get; set; } = string.Empty;

        [Required(ErrorMessage = "ကုန်ပစ္စည်း ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
        [StringLength(150, ErrorMessage = "ကုန်ပစ္စည်း သည် စာလုံးရေ ၁၅၀ ထက် မကျော်လွန်ရပါ။")]
        public string ProductName { get; set; } = string.Empty;


        public int? CategoryId { get; set; }

        public int? UnitId { get; set; }

        public string? Remark { get; set; }


        public int CreatedBy { get; set; }
        public int? ModifiedBy { get; set; }
        #endregion
    }
}
