using System;
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.MasterSetupFeatures.TownshipListFeatures
{
    /// <summary>
    /// Shared by create and update. On create, Id is ignored and VillageCode is overwritten by a
    /// generated code, so the Required check on VillageCode still needs some placeholder value from
    /// the client.
    /// </summary>
    public class TownshipListRequestModel
    {
        // Primary Key for Updates
        public int Id { get; set; }

        // Mapping to DB: VillageCode (Required)
        [Required(ErrorMessage = "ကျေးရွာ နံပါတ် ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
        [StringLength(50, ErrorMessage = "ကျေးရွာ နံပါတ်သည် စာလုံးရေ ၅၀ ထက် မကျော်လွန်ရပါ။")]
        public string VillageCode { get; set; } = string.Empty;

        // Mapping to DB: Name (Required)
        [Required(ErrorMessage = "အမည် ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
        [StringLength(100, ErrorMessage = "အမည်သည် စာလုံးရေ ၁၀၀ ထက် မကျော်လွန်ရပါ။")]
        public string Name { get; set; } = string.Empty;

        // Mapping to DB: TownshipName (Required)
        [Required(ErrorMessage = "မြို့နယ် အမည် ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
        [StringLength(100, ErrorMessage = "မြို့နယ် အမည်သည် စာလုံးရေ ၁၀၀ ထက် မကျော်လွန်ရပါ။")]
        public string TownshipName { get; set; } = string.Empty;

        // Mapping to DB: DeliveryFee
        // UI တွင် null ဖြစ်နိုင်ကြောင်း ဖော်ပြရန် decimal? (Nullable) ကို အသုံးပြုထားပါသည်။
        [Range(0, double.MaxValue, ErrorMessage = "ပို့ခသည် ၀ သို့မဟုတ် ၀ ထက် ကြီးရပါမည်။")]
        [Required(ErrorMessage = "ပို့ခ ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
        public decimal? DeliveryFee { get; set; }

        // Mapping to DB: Remark
        public string? Remark { get; set; }

        // Mapping to DB: CreatedBy (Required for Backend)
        public int CreatedBy { get; set; }

        // Mapping to DB: ModifiedBy
        public int? ModifiedBy { get; set; }
    }
}
