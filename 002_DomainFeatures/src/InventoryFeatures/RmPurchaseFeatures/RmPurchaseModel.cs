/*
 * Defines the request and response shapes for raw-material purchase orders and their line items.
 * Requests carry validation attributes whose Burmese messages are returned when a rule fails.
 * Responses carry joined names such as supplier and material, plus computed display properties
 * derived from the stored status codes and quantities. The list request bundles paging settings
 * with an optional keyword and a flag for including deleted rows.
 */
using Database.AppDbContextModels;
using Shared;
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.InventoryFeatures.RmPurchaseFeatures;

public class RmPurchaseItemRequestModel
{
    public int Id { get; set; }

    [Required(ErrorMessage = "ကုန်ကြမ်း ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
    public int RawMaterialId { get; set; }

    /// <summary>
    /// Both quantity fields must be at least 0.01, so zero or negative quantities fail validation;
    /// UnitPrice below allows zero.
    /// </summary>
    [Range(0.01, double.MaxValue, ErrorMessage = "တောင်းခံသည့် ပမာဏ သည် ၀ ထက် ကြီးရပါမည်။")]
    public decimal RequestedQty { get; set; }

    [Range(0.01, double.MaxValue, ErrorMessage = "မှာယူသည့် ပမာဏ သည် ၀ ထက် ကြီးရပါမည်။")]
    public decimal OrderedQty { get; set; }

    [Range(0, double.MaxValue, ErrorMessage = "တစ်ယူနစ် ဈေးနှုန်း သည် ၀ ထက် နည်း၍ မရပါ။")]
    public decimal UnitPrice { get; set; }

    /// <summary>
    /// Discount and DepositPaid carry no range attribute, so any decimal value, including a
    /// negative one, passes validation.
    /// </summary>
    public decimal Discount { get; set; }

    public decimal DepositPaid { get; set; }

    public DateOnly? ExpectedArrivalDate { get; set; }
    public string? Remark { get; set; }
}

public class RmPurchaseRequestModel
{
    public int Id { get; set; }

    [Required(ErrorMessage = "ပေးသွင်းသူ ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
    public int SupplierId { get; set; }

    public DateOnly PurchaseDate { get; set; }

    [Required(ErrorMessage = "တောင်းခံသူ ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
    public int RequestedBy { get; set; }

    [StringLength(100, ErrorMessage = "ဌာန သည် စာလုံးရေ ၁၀၀ ထက် မကျော်လွန်ရပါ။")]
    public string? RequestingDepartment { get; set; }

    public string? Reason { get; set; }

    [Required(ErrorMessage = "ငွေကြေးအမျိုးအစား ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
    public string PaymentCurrency { get; set; } = "MMK";

    public int? ExchangeRateId { get; set; }

    /// <summary>
    /// New requests default to the "ORDERED" status; the response model's display properties
    /// recognise "RECEIVED" and "CANCELLED" as the other codes.
    /// </summary>
    public string Status { get; set; } = "ORDERED";

    public string? Remark { get; set; }

    /// <summary>
    /// At least one line item is required; an empty list fails validation even though the property
    /// defaults to an empty list.
    /// </summary>
    [MinLength(1, ErrorMessage = "အနည်းဆုံး ကုန်ကြမ်းတစ်မျိုး ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
    public List<RmPurchaseItemRequestModel> Items { get; set; } = new();

    public int CreatedBy { get; set; }
    public int? ModifiedBy { get; set; }
}

public class RmPurchaseItemResponseModel
{
    public int Id { get; set; }
    public int RmPurchaseId { get; set; }
    public int RawMaterialId { get; set; }
    public string RawMaterialCode { get; set; } = string.Empty;
    public string RawMaterialName { get; set; } = string.Empty;
    public string? UnitName { get; set; }
    public decimal RequestedQty { get; set; }
    public decimal OrderedQty { get; set; }
    public decimal UnitPrice { get; set; }
    public decimal Discount { get; set; }
    public decimal DepositPaid { get; set; }
    public decimal BalanceDue { get; set; }
    public DateOnly? ExpectedArrivalDate { get; set; }
    public string? Remark { get; set; }
    /// <summary>
    /// Subtracts Discount from the ordered quantity times the unit price; DepositPaid is not
    /// deducted. For example, 10 × 2.50 − 5 = 20.
    /// </summary>
    public decimal Subtotal => OrderedQty * UnitPrice - Discount;
}

public class RmPurchaseResponseModel
{
    public int Id { get; set; }
    public int SupplierId { get; set; }
    public string SupplierName { get; set; } = string.Empty;
    public string PurchaseNo { get; set; } = string.Empty;
    public DateOnly PurchaseDate { get; set; }
    public int RequestedBy { get; set; }
    public string? RequestedByName { get; set; }
    public string? RequestingDepartment { get; set; }
    public string? Reason { get; set; }
    public string PaymentCurrency { get; set; } = "MMK";
    public int? ExchangeRateId { get; set; }
    public decimal TotalAmount { get; set; }
    public string Status { get; set; } = "ORDERED";
    /// <summary>
    /// "RECEIVED" and "CANCELLED" map to their own Burmese labels, and any other value, including
    /// an unknown code, falls back to the ordered label.
    /// </summary>
    public string StatusDisplay => Status switch
    {
        "RECEIVED" => "လက်ခံရရှိပြီး",
        "CANCELLED" => "ပယ်ဖျက်ပြီး",
        _ => "မှာယူပြီး"
    };
    public bool HasReceipts { get; set; }
    /// <summary>
    /// Picks one label for a "RECEIVED" purchase and a different one for every other status, which
    /// drives the receipt action shown for the row.
    /// </summary>
    public string ReceiptActionLabel => Status == "RECEIVED" ? "ကြည့်ရန်" : "ပစ္စည်းလက်ခံမည်";
    public string PaymentStatus { get; set; } = "UNPAID";
    /// <summary>
    /// "PAID" and "PARTIALLY_PAID" get their own labels, and anything else, including the "UNPAID"
    /// default, shows the unpaid label.
    /// </summary>
    public string PaymentStatusDisplay => PaymentStatus switch
    {
        "PAID" => "ငွေရှင်းပြီး",
        "PARTIALLY_PAID" => "တစ်စိတ်တစ်ပိုင်း ရှင်းပြီး",
        _ => "မရှင်းရသေး"
    };
    public string? Remark { get; set; }
    public int TotalItems { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
    public List<RmPurchaseItemResponseModel> Items { get; set; } = new();
}

public class RmPurchaseListRequestModel
{
    /// <summary>
    /// Starts as a fresh PageSettingModel, so a request that omits paging still has a non-null
    /// setting object.
    /// </summary>
    public PageSettingModel PageSetting { get; set; } = new();
    public string? SearchKeyword { get; set; }
    public bool IncludeDeleted { get; set; }
}
