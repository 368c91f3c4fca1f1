/*
 * Holds the supplier fields sent for create and update, with data-annotation checks on required
 * name and on the lengths of name, contact, phone, email and currency.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.MasterSetupFeatures.SupplierFeatures
{
    public class SupplierRequestModel
    {
        public int Id { get; set; }

        /// <summary>
        /// Defaults to a fixed non-empty value when the client omits it.
        /// </summary>
        public string SupplierCode { get; set; } = "XXX";

        /// <summary>
        /// Required rejects null, empty and whitespace-only names, and StringLength caps them at
        /// 150 characters, so a 151-character name fails.
        /// </summary>
        [Required(ErrorMessage = "ပေးသွင်းသူ အမည် ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
        [StringLength(150, ErrorMessage = "ပေးသွင်းသူ အမည် သည် စာလုံးရေ ၁၅၀ ထက် မကျော်လွန်ရပါ။")]
        public string Name { get; set; } = string.Empty;

        [StringLength(100, ErrorMessage = "ဆက်သွယ်ရမည့်သူ အမည် သည် စာလုံးရေ ၁၀၀ ထက် မကျော်လွန်ရပါ။")]
        public string? ContactPerson { get; set; }

        [StringLength(30, ErrorMessage = "ဖုန်းနံပါတ် သည် စာလုံးရေ ၃၀ ထက် မကျော်လွန်ရပါ။")]
        public string? Phone { get; set; }

        [StringLength(100, ErrorMessage = "Email သည် စာလုံးရေ ၁၀၀ ထက် မကျော်လွန်ရပါ။")]
        public string? Email { get; set; }

        public string? Address { get; set; }

        public string? BankAccountDetails { get; set; }

        [StringLength(10, ErrorMessage = "ငွေကြေးအမျိုးအစား သည် စာလုံးရေ ၁၀ ထက် မကျော်လွန်ရပါ။")]
        public string? PaymentCurrency { get; set; }

        public decimal? ExchangeRate { get; set; }

        public string? Remark { get; set; }

        /// <summary>
        /// Starts as an empty list, so a request without categories still carries a non-null
        /// collection.
        /// </summary>
        public List<int> SupplyCategoryIds { get; set; } = new List<int>();

        /// <summary>
        /// New suppliers are active unless the client sends false.
        /// </summary>
        public bool IsActive { get; set; } = true;

        public int CreatedBy { get; set; }

        public int? ModifiedBy { get; set; }
    }
}
