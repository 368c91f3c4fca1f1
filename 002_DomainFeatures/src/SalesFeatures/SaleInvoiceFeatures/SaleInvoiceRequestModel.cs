/*
 * Defines the data shapes used by the sale invoice endpoints: the create and update request, the
 * response row, and the list query. The request carries only ids, quantities and money inputs. The
 * response adds looked-up display names, amount and balance figures, a soft-delete flag and audit
 * columns. Validation attributes on the request attach localized messages to its selection and
 * range rules.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Shared;

namespace Domain.Features.SalesFeatures.SaleInvoiceFeatures
{
    public class SaleInvoiceRequestModel
    {
        public int Id { get; set; }
        public DateOnly InvoiceDate { get; set; }
        [Required(ErrorMessage = "ကျေးရွာ ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
        public int VillageId { get; set; }
        [Required(ErrorMessage = "ကိုယ်စားလှယ် ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
        public int AgentId { get; set; }
        [Required(ErrorMessage = "ထုတ်ကုန် ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
        public int ProductId { get; set; }
        /// <summary>
        /// RangeAttribute bounds are inclusive, so 0.01 passes, while 0 or any negative quantity
        /// fails validation.
        /// </summary>
        [Range(0.01, double.MaxValue, ErrorMessage = "အရေအတွက် သည် ၀ ထက် ကြီးရပါမည်။")]
        public decimal Qty { get; set; }
        /// <summary>
        /// The lower bound of 0 lets a zero-priced line pass, while any negative price fails.
        /// </summary>
        [Range(0, double.MaxValue, ErrorMessage = "တစ်ယူနစ် ဈေးနှုန်း သည် ၀ ထက် နည်း၍ မရပါ။")]
        public decimal UnitPrice { get; set; }
        public string PaymentMethod { get; set; } = null!;
        public decimal Deposit { get; set; }
        public string? Remark { get; set; }
        public int CreatedBy { get; set; }
        public int? ModifiedBy { get; set; }
        /// <summary>
        /// A request that omits the status starts as "Unpaid".
        /// </summary>
        public string PaymentStatus { get; set; } = "Unpaid";
    }

    public class SaleInvoiceResponseModel
    {
        public int Id { get; set; }
        public DateOnly InvoiceDate { get; set; }
        public string InvoiceNo { get; set; } = string.Empty;
        public int VillageId { get; set; }
        public string? VillageName { get; set; }
        public string? TownshipName { get; set; }
        public int AgentId { get; set; }
        public string? AgentName { get; set; }
        public int ProductId { get; set; }
        public string ProductCode { get; set; } = string.Empty;
        public string ProductName { get; set; } = string.Empty;
        public string? UnitName { get; set; }
        public decimal Qty { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal Amount { get; set; }
        public string PaymentMethod { get; set; } = null!;
        public string PaymentStatus { get; set; } = "Unpaid";
        /// <summary>
        /// Only an exact, case-sensitive "Paid" yields the paid label. Any other value, including
        /// "paid" or an empty string, shows the unpaid label.
        /// </summary>
        public string PaymentStatusDisplay => PaymentStatus == "Paid" ? "ပေးချေပြီး" : "မပေးချေရသေး";
        public decimal Deposit { get; set; }
        public decimal Balance { get; set; }
        public string? Remark { get; set; }
        public bool DelFg { get; set; }
        public DateTime CreatedDate { get; set; }
        public int CreatedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public int? ModifiedBy { get; set; }
    }



    public class SaleInvoiceListRequestModel
    {
        public string? SearchKeyword { get; set; }
        /// <summary>
        /// Defaults to false when the caller leaves the flag out.
        /// </summary>
        public bool IncludeDeleted { get; set; } = false;
        /// <summary>
        /// Starts as a new PageSettingModel, so a list request built without paging still holds a
        /// non-null settings object.
        /// </summary>
        public PageSettingModel PageSetting { get; set; } = new PageSettingModel();
    }
}
