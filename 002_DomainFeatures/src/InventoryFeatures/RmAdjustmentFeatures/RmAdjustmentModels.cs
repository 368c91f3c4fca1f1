/*
 * Data shapes for adjusting raw-material purchase receipts. Request models carry the input for an
 * adjustment against a receipt and for each replacement delivery against an adjustment, checked
 * through DataAnnotations attributes. Response models carry receipt lookup rows, replacement
 * history and adjustment records, and they compute display text and replacement progress from
 * their stored fields. The list request bundles a search keyword, a deleted-row filter and paging.
 */
using System.ComponentModel.DataAnnotations;
using Shared;
using Shared.Models;

namespace Domain.Features.InventoryFeatures.RmAdjustmentFeatures;

#region RequestModel
public class RmAdjustmentRequestModel
{
    public int Id { get; set; }
    [Required(ErrorMessage = "ပစ္စည်း လက်ခံမှု ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
    public int PurchaseReceiptId { get; set; }
    public DateOnly AdjustmentDate { get; set; }
    /// <summary>
    /// Each of the three quantities only has to be zero or more on its own. Nothing here checks one
    /// against another, so a damaged quantity larger than the received quantity still passes.
    /// </summary>
    [Range(0, double.MaxValue, ErrorMessage = "လက်ခံ ရယူသည့် ပမာဏ သည် ၀ ထက် နည်း၍ မရပါ။")]
    public decimal ReceivedQty { get; set; }
    [Range(0, double.MaxValue, ErrorMessage = "အပျက်အစီး ပမာဏ သည် ၀ ထက် နည်း၍ မရပါ။")]
    public decimal DamagedQty { get; set; }
    [Range(0, double.MaxValue, ErrorMessage = "လဲလှယ်ရန် ပမာဏ သည် ၀ ထက် နည်း၍ မရပါ။")]
    public decimal QtyToExchange { get; set; }
    public DateOnly? ExpectedReplacementDate { get; set; }
    public string? Reason { get; set; }
    public string? Remark { get; set; }
    public string? Status { get; set; }

    public int CreatedBy { get; set; }
    public int? ModifiedBy { get; set; }
}

public class RmAdjustmentReplacementRequestModel
{
    public int Id { get; set; }

    [Required(ErrorMessage = "ကုန်ကြမ်းညှိနှိုင်းမှု ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
    public int RmAdjustmentId { get; set; }

    /// <summary>
    /// The lower bound 0.0001 rejects zero, unlike the adjustment quantities: 0 fails and 0.5
    /// passes.
    /// </summary>
    [Range(0.0001, double.MaxValue, ErrorMessage = "ပြန်လည် ရရှိသည့် ပမာဏ ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
    public decimal ReplacedQty { get; set; }

    public DateOnly ReplacementDate { get; set; }

    public int? ReceivedBy { get; set; }

    public string? Remark { get; set; }

    public int CreatedBy { get; set; }
}
#endregion

#region ResponseModel
public class RmPurchaseReceiptLookupResponseModel
{
    public int Id { get; set; }
    public int PurchaseItemId { get; set; }
    public int RawMaterialId { get; set; }
    public string RawMaterialCode { get; set; } = string.Empty;
    public string RawMaterialName { get; set; } = string.Empty;
    public string? UnitName { get; set; }
    public string? PurchaseNo { get; set; }
    public string? SupplierName { get; set; }
    public decimal ReceivedQty { get; set; }
    public DateOnly ReceiptDate { get; set; }
    public decimal AlreadyAdjustedQty { get; set; }

    /// <summary>
    /// Blank parts are dropped before joining, so a receipt with no PurchaseNo or SupplierName
    /// shows only date, material and quantity. The quantity is formatted N0, with no decimals, and
    /// Trim removes the trailing space when UnitName is null, giving "1,200" rather than "1,200 "
    /// in an English culture.
    /// </summary>
    public string DisplayText =>
        string.Join(" · ", new[]
        {
            ReceiptDate.ToString("dd-MM-yyyy"),
            PurchaseNo,
            SupplierName,
            RawMaterialName,
            $"{ReceivedQty:N0} {UnitName}".Trim()
        }.Where(part => !string.IsNullOrWhiteSpace(part)));
}

public class RmAdjustmentReplacementResponseModel
{
    public int Id { get; set; }
    public int RmAdjustmentId { get; set; }
    public decimal ReplacedQty { get; set; }
    public DateOnly ReplacementDate { get; set; }
    public int? ReceivedBy { get; set; }
    public string? ReceivedByStaffCode { get; set; }
    public string? ReceivedByStaffName { get; set; }
    /// <summary>
    /// When a staff code is present, the result is "code - name", even if the name is null.
    /// Otherwise it falls back to the name, or to "-" when both are missing.
    /// </summary>
    public string ReceivedByDisplayText =>
        !string.IsNullOrWhiteSpace(ReceivedByStaffCode)
            ? $"{ReceivedByStaffCode} - {ReceivedByStaffName}"
            : ReceivedByStaffName ?? "-";
    public string? Remark { get; set; }
    public DateTime CreatedDate { get; set; }
}

public class RmAdjustmentResponseModel
{
    public int Id { get; set; }
    public string AdjustmentNo { get; set; } = string.Empty;
    public DateOnly AdjustmentDate { get; set; }
    public int PurchaseReceiptId { get; set; }
    public DateOnly? ReceiptDate { get; set; }
    public string? PurchaseNo { get; set; }
    public int RawMaterialId { get; set; }
    public string RawMaterialCode { get; set; } = string.Empty;
    public string RawMaterialName { get; set; } = string.Empty;
    public string? CategoryName { get; set; }
    public string? UnitName { get; set; }
    public int? SupplierId { get; set; }
    public string? SupplierName { get; set; }
    public decimal ReceivedQty { get; set; }
    public decimal DamagedQty { get; set; }
    /// <summary>
    /// Stored as given; it is not derived here from ReceivedQty and DamagedQty.
    /// </summary>
    public decimal ActualGoodQty { get; set; }
    public decimal QtyToExchange { get; set; }
    public decimal QtyReplaced { get; set; }
    public string QtyReplacedDisplay => $"{QtyReplaced:N0} / {QtyToExchange:N0}";
    /// <summary>
    /// Clamped at zero, so 10 to exchange with 12 replaced gives 0 rather than -2.
    /// </summary>
    public decimal RemainingToReplaceQty => Math.Max(0, QtyToExchange - QtyReplaced);
    public DateOnly? ExpectedReplacementDate { get; set; }
    public string? Reason { get; set; }
    public string? Remark { get; set; }
    public string Status { get; set; } = "PENDING";
    /// <summary>
    /// Every status other than RETURNED or COMPLETED gets the pending label, including PENDING,
    /// null or unknown codes.
    /// </summary>
    public string StatusDisplay => Status switch
    {
        "RETURNED" => "ပြန်ပေး",
        "COMPLETED" => "ပြီးစီး",
        _ => "စောင့်ဆိုင်း",
    };
    /// <summary>
    /// Needs the exact, case-sensitive "PENDING" and quantity still outstanding: 10 to exchange
    /// with 10 replaced gives false.
    /// </summary>
    public bool CanFillDelivery => Status == "PENDING" && QtyReplaced < QtyToExchange;
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
#endregion

#region ListRequestModel
public class RmAdjustmentListRequestModel
{
    public string? SearchKeyword { get; set; }
    public bool IncludeDeleted { get; set; }
    /// <summary>
    /// Initialized so that callers that omit paging still get a non-null settings object.
    /// </summary>
    public PageSettingModel PageSetting { get; set; } = new PageSettingModel();
}
#endregion
