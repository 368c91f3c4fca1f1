/*
 * Holds the staff feature's data shapes: the create/update input validated with DataAnnotations
 * (with messages in Myanmar), the paging request for the list, the full response row and the slim
 * lookup row used for dropdowns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Shared;
using Shared.Models;

namespace Domain.Features.StaffPayrollFeatures.StaffFeatures
{
    /// <summary>
    /// Request model for Staff
    /// </summary>
    public class StaffRequestModel
    {
        /// <summary>
        /// Used by both create and update; it has no attribute, so validation accepts any value,
        /// including 0.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// This field is only length-limited, not Required, so an empty code passes validation; the
        /// lookup text then falls back to the name alone.
        /// </summary>
        [StringLength(20, ErrorMessage = "ဝန်ထမ်း အမှတ်သည် စာလုံးရေ 20 ထက်မပိုရပါ။")]
        public string StaffCode { get; set; } = string.Empty;

        /// <summary>
        /// Required rejects empty and whitespace-only strings by default, so leaving Name out of
        /// the body fails validation even though the property defaults to an empty string. The same
        /// holds for every Required string below.
        /// </summary>
        [Required(ErrorMessage = "ဝန်ထမ်း အမည် ထည့်သွင်းရန် လိုအပ်ပါသည်")]
        [StringLength(150, ErrorMessage = "ဝန်ထမ်း အမည်သည် စာလုံးရေ 150 ထက်မပိုရပါ။")]
        public string Name { get; set; } = string.Empty;

        [Required(ErrorMessage = "မွေးသက္ကရာဇ် ထည့်သွင်းရန် လိုအပ်ပါသည်")]
        public DateOnly Dob { get; set; }

        [Required(ErrorMessage = "လိင် ရွေးချယ်ရန် လိုအပ်ပါသည်")]
        [StringLength(10, ErrorMessage = "လိင်သည် စာလုံးရေ 10 ထက်မပိုရပါ။")]
        public string Gender { get; set; } = string.Empty;

        [Required(ErrorMessage = "မှတ်ပုံတင် ထည့်သွင်းရန် လိုအပ်ပါသည်")]
        [StringLength(50, ErrorMessage = "မှတ်ပုံတင်သည် စာလုံးရေ 50 ထက်မပိုရပါ။")]
        public string Nrc { get; set; } = string.Empty;

        [Required(ErrorMessage = "ရာထူး ထည့်သွင်းရန် လိုအပ်ပါသည်")]
        [StringLength(100, ErrorMessage = "ရာထူးသည် စာလုံးရေ 100 ထက်မပိုရပါ။")]
        public string Position { get; set; } = string.Empty;

        [Required(ErrorMessage = "စတင် ဝင်ရောက်သည့်နေ့ ထည့်သွင်းရန် လိုအပ်ပါသည်")]
        public DateOnly JoinDate { get; set; }
        /// <summary>
        /// BaseSalary and Remark carry no attributes, and Remark may be null.
        /// </summary>
        public decimal BaseSalary { get; set; }
        public string? Remark { get; set; }
        /// <summary>
        /// Required, but unlike the other text fields it has no length cap; the emergency contact
        /// address is handled the same way.
        /// </summary>
        [Required(ErrorMessage = "လိပ်စာ ထည့်သွင်းရန် လိုအပ်ပါသည်")]
        public string Address { get; set; } = string.Empty;

        [Required(ErrorMessage = "ဖုန်းနံပါတ် ထည့်သွင်းရန် လိုအပ်ပါသည်")]
        [StringLength(30, ErrorMessage = "ဖုန်းနံပါတ်သည် စာလုံးရေ 30 ထက်မပိုရပါ။")]
        public string Phone { get; set; } = string.Empty;

        [Required(ErrorMessage = "အရေးပေါ်ဆက်သွယ်ရန် အမည် ထည့်သွင်းရန် လိုအပ်ပါသည်")]
        [StringLength(100, ErrorMessage = "အရေးပေါ်ဆက်သွယ်ရန် အမည်သည် စာလုံးရေ 100 ထက်မပိုရပါ။")]
        public string EmergencyContactName { get; set; } = string.Empty;

        [Required(ErrorMessage = "အရေးပေါ်ဆက်သွယ်ရန် ဖုန်းနံပါတ် ထည့်သွင်းရန် လိုအပ်ပါသည်")]
        [StringLength(30, ErrorMessage = "အရေးပေါ်ဆက်သွယ်ရန် ဖုန်းနံပါတ်သည် စာလုံးရေ 30 ထက်မပိုရပါ။")]
        public string EmergencyContactPhone { get; set; } = string.Empty;

        [Required(ErrorMessage = "တော်စပ်ပုံ ထည့်သွင်းရန် လိုအပ်ပါသည်")]
        [StringLength(50, ErrorMessage = "တော်စပ်ပုံသည် စာလုံးရေ 50 ထက်မပိုရပါ။")]
        public string EmergencyContactRelationship { get; set; } = string.Empty;

        [Required(ErrorMessage = "အရေးပေါ်ဆက်သွယ်ရန် လိပ်စာ ထည့်သွင်းရန် လိုအပ်ပါသည်")]
        public string EmergencyContactAddress { get; set; } = string.Empty;

        /// <summary>
        /// The audit user ids are taken from the body; CreatedBy is a plain int, so it reads 0 when
        /// omitted.
        /// </summary>
        public int CreatedBy { get; set; }
        public int? ModifiedBy { get; set; }
    }

    /// <summary>
    /// Request model for Staff list (pagination and deleted filter)
    /// </summary>
    public class StaffListRequestModel
    {
        /// <summary>
        /// Defaults to false when omitted. PageSetting is created up front, so it is non-null when
        /// the body leaves it out.
        /// </summary>
        public bool IncludeDeleted { get; set; }
        public PageSettingModel PageSetting { get; set; } = new PageSettingModel();
    }

    /// <summary>
    /// Response model for Staff; the emergency-contact fields come from the staff member's
    /// lowest-Id live contact, and BaseSalary from the open job history.
    /// </summary>
    public class StaffResponseModel
    {
        public int Id { get; set; }
        public string StaffCode { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public DateOnly Dob { get; set; }
        public string Gender { get; set; } = string.Empty;
        public string Nrc { get; set; } = string.Empty;
        public string Position { get; set; } = string.Empty;
        public DateOnly JoinDate { get; set; }
        public decimal BaseSalary { get; set; }
        public string? Remark { get; set; }
        public string Address { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        /// <summary>
        /// These four fields are nullable here even though they are required on input, so consumers
        /// must handle null contact details.
        /// </summary>
        public string? EmergencyContactName { get; set; }
        public string? EmergencyContactPhone { get; set; }
        public string? EmergencyContactRelationship { get; set; }
        public string? EmergencyContactAddress { get; set; }
        /// <summary>
        /// DelFg lets a list that includes deleted rows mark which ones are deleted.
        /// </summary>
        public bool DelFg { get; set; }
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// The audit ids are nullable on output, unlike CreatedBy on the request.
        /// </summary>
        public int? CreatedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public int? ModifiedBy { get; set; }
    }

    /// <summary>
    /// Staff entry for dropdowns; DisplayText is what the lookup lists show.
    /// </summary>
    public class StaffLookupResponseModel
    {
        public int Id { get; set; }
        public string StaffCode { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Position { get; set; } = string.Empty;
        public string Gender { get; set; } = string.Empty;
        public DateOnly Dob { get; set; }
        public string Nrc { get; set; } = string.Empty;
        /// <summary>
        /// Computed on each read rather than stored: StaffCode "S001" with Name "Staff One" gives
        /// "S001 - Staff One", while a null, empty or whitespace code gives just "Staff One".
        /// </summary>
        public string DisplayText => string.IsNullOrWhiteSpace(StaffCode) ? Name : $"{StaffCode} - {Name}";
    }
}
