/*
 * Defines the data shapes for agent setup. An input model carries data-annotation limits, an
 * output model adds village name, deletion flag and audit fields, and a list request pairs a
 * search keyword and a deleted-row switch with paging settings. The annotation limits apply
 * wherever validation is run against the input model.
 */
using Shared;
using Shared.Models;
using System;
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.MasterSetupFeatures.AgentSetupFeatures
{
    /// <summary>
    /// Serves as input for both create and update; Id identifies the record being updated.
    /// </summary>
    public class AgentSetupRequestModel
    {
        public int Id { get; set; }

        /// <summary>
        /// AgentName is the only Required member, and Required rejects empty strings by default, so
        /// the empty default fails validation until a name is set.
        /// </summary>
        [Required(ErrorMessage = "ကိုယ်စားလှယ် အမည် ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
        [StringLength(200, ErrorMessage = "ကိုယ်စားလှယ် အမည် သည် စာလုံးရေ ၂၀၀ ထက် မကျော်လွန်ရပါ။")]
        public string AgentName { get; set; } = string.Empty;

        /// <summary>
        /// AgentCode has no validation attributes, so this model neither requires it nor limits its
        /// length.
        /// </summary>
        public string AgentCode { get; set; } = string.Empty;

        [StringLength(50)]
        public string? AgentType { get; set; }

        [StringLength(30, ErrorMessage = "ဖုန်းနံပါတ် သည် စာလုံးရေ ၃၀ ထက် မကျော်လွန်ရပါ။")]
        public string? Phone { get; set; }

        [StringLength(100, ErrorMessage = "ဆက်သွယ်ရမည့်သူ အမည် သည် စာလုံးရေ ၁၀၀ ထက် မကျော်လွန်ရပါ။")]
        public string? ContactPerson { get; set; }

        public int? VillageId { get; set; }

        [StringLength(100)]
        public string? Town { get; set; }

        [StringLength(100)]
        public string? PaymentTerm { get; set; }

        /// <summary>
        /// Status falls back to "Active" when the caller does not set it, and is capped at 20
        /// characters.
        /// </summary>
        [StringLength(20)]
        public string Status { get; set; } = "Active";

        public string? Address { get; set; }
        public string? Remark { get; set; }
        public int? CreatedBy { get; set; }
        public int? ModifiedBy { get; set; }

       
    }
    public class AgentSetupResponseModel
    {
        public int Id { get; set; }
        public string AgentCode { get; set; } = string.Empty;
        public string AgentName { get; set; } = string.Empty;
        public string? AgentType { get; set; }
        public string? Phone { get; set; }
        public string? ContactPerson { get; set; }
        public int? VillageId { get; set; }
        /// <summary>
        /// VillageName has no counterpart in the request model, so it is only ever filled on
        /// output.
        /// </summary>
        public string? VillageName { get; set; }
        public string? Town { get; set; }
        public string? PaymentTerm { get; set; }
        public string? Status { get; set; }
        public string? Address { get; set; }
        public string? Remark { get; set; }
        public bool DelFg { get; set; }
        public DateTime CreatedDate { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public int? ModifiedBy { get; set; }

        /// <summary>
        /// DisplayText is the agent name alone, whereas the category response appends the code in
        /// parentheses.
        /// </summary>
        public string DisplayText => AgentName;
    }
    public class AgentSetupListRequestModel
    {
        public string? SearchKeyword { get; set; }
        /// <summary>
        /// IncludeDeleted is false unless the caller sets it, and PageSetting starts as a fresh
        /// instance rather than null.
        /// </summary>
        public bool IncludeDeleted { get; set; } = false;
        public PageSettingModel PageSetting { get; set; } = new PageSettingModel();
    }
    
}
