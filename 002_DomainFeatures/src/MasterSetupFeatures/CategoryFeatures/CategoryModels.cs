/*
 * Defines the data shapes for categories: an input model with validation, an output model with
 * audit fields and two computed display properties, and a list request carrying search,
 * deleted-row and paging settings. Type travels as text on both sides and is turned back into the
 * enum only when a display name is wanted.
 */
using Shared;
using Shared.Enums;
using Shared.Extensions;
using Shared.Models;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.MasterSetupFeatures.CategoryFeatures
{
    public class CategoryRequestModel
    {
        public int Id { get; set; }

        /// <summary>
        /// The "XXX" default satisfies Required; on create the service replaces CateCode with a
        /// generated serial code, so the supplied value is not stored.
        /// </summary>
        [Required(ErrorMessage = "အမျိုးအစား နံပါတ် ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
        [StringLength(20, ErrorMessage = "အမျိုးအစား နံပါတ် သည် စာလုံးရေ ၅၀ ထက် မကျော်လွန်ရပါ။")]
        public string CateCode { get; set; } = "XXX";

        [Required(ErrorMessage = "ကုန်ပစ္စည်းအမျိုးအစားအမည် ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
        [StringLength(100, ErrorMessage = "ကုန်ပစ္စည်းအမျိုးအစားအမည် သည် စာလုံးရေ ၁၀၀ ထက် မကျော်လွန်ရပါ။")]
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// Type is stored as the enum member's name text, not its number, and defaults to
        /// PRODUCT.
        /// </summary>
        public string Type { get; set; } = EnumCategoryType.PRODUCT.ToString();
        public string? Description { get; set; }
        public string? Remark { get; set; }
        /// <summary>
        /// CreatedBy is a non-nullable int here; the paged projection turns a null stored value
        /// into 0 to match.
        /// </summary>
        public int CreatedBy { get; set; }
        public int? ModifiedBy { get; set; }


    }

    public class CategoryResponseModel
    {
        public int Id { get; set; }
        /// <summary>
        /// TypeDisplayName maps stored text back to the enum: "PRODUCT" parses and yields that
        /// member's description from GetDescription, while text naming no member is returned
        /// unchanged.
        /// </summary>
        public string TypeDisplayName
        {
            get
            {
                if (Enum.TryParse(Type, out EnumCategoryType enumType))
                {
                    return enumType.GetDescription();
                }
                return Type;
            }
        }
        public string CateCode { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Type { get; set; } = EnumCategoryType.PRODUCT.ToString();
        public string? Description { get; set; }
        public string? Remark { get; set; }
        public bool DelFg { get; set; }
        public DateTime CreatedDate { get; set; }
        public int CreatedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public int? ModifiedBy { get; set; }
        /// <summary>
        /// DisplayText joins name and code, e.g. Name "Rice" and CateCode "C1" give "Rice (C1)".
        /// </summary>
        public string DisplayText => Name + " (" + CateCode + ")";
    }
    public class CategoryListRequestModel
    {
        public string? SearchKeyword { get; set; }
        public bool IncludeDeleted { get; set; } = false;
        /// <summary>
        /// IncludeDeleted starts false and PageSetting starts as a fresh instance, so an unset
        /// request lists only live rows.
        /// </summary>
        public PageSettingModel PageSetting { get; set; } = new PageSettingModel();
    }
}
