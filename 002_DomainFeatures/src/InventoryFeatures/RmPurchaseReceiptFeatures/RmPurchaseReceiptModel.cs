/*
 * Defines the receipt request and the summary returned for a purchase's receiving progress. The
 * request records one received quantity against a purchase, with an optional revised arrival date.
 * The summary pairs purchase and material details with ordered, received and remaining totals and
 * a newest-first history of receipt batches. IsFullyReceived is derived from the remaining
 * quantity, not stored.
 */
using Database.AppDbContextModels;
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.InventoryFeatures.RmPurchaseReceiptFeatures;

public class RmPurchaseReceiptRequestModel
{
    /// <summary>
    /// Identifies the purchase; the service receives against that purchase's first active line
    /// item.
    /// </summary>
    [Required(ErrorMessage = "အဝယ်စာရင်း ID လိုအပ်ပါသည်။")]
    public int RmPurchaseId { get; set; }

    [Range(0.01, double.MaxValue, ErrorMessage = "လက်ခံသည့် ပမာဏ သည် ၀ ထက် ကြီးရပါမည်။")]
    public decimal ReceivedQty { get; set; }

    public DateOnly ReceiptDate { get; set; }

    public int? ReceivedBy { get; set; }

    /// <summary>
    /// Kept by the service only while quantity still remains after this receipt; it is stored as
    /// null once the item is fully received.
    /// </summary>
    public DateOnly? RevisedExpectedDate { get; set; }

    public string? Remark { get; set; }

    public int CreatedBy { get; set; }

}

public class RmPurchaseReceiptBatchResponseModel
{
    public int Id { get; set; }
    public decimal ReceivedQty { get; set; }
    /// <summary>
    /// Snapshot of the quantity still outstanding right after this batch was recorded, as stored on
    /// the receipt row.
    /// </summary>
    public decimal RemainingQtyAfter { get; set; }
    public DateOnly ReceiptDate { get; set; }
    public string? ReceivedByName { get; set; }
    public string? Remark { get; set; }
    public DateTime CreatedDate { get; set; }
}

public class RmPurchaseReceiptSummaryResponseModel
{
    public int RmPurchaseId { get; set; }
    public string PurchaseNo { get; set; } = string.Empty;
    public string SupplierName { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
    
    public int PurchaseItemId { get; set; }
    public int RawMaterialId { get; set; }
    public string RawMaterialCode { get; set; } = string.Empty;
    public string RawMaterialName { get; set; } = string.Empty;
    public string? UnitName { get; set; }
    
    public decimal OrderedQty { get; set; }
    public decimal TotalReceivedQty { get; set; }
    public decimal RemainingQty { get; set; }
    /// <summary>
    /// True when nothing is outstanding; with ordered 100 and received 100 the remaining quantity
    /// is 0, so this returns true.
    /// </summary>
    public bool IsFullyReceived => RemainingQty <= 0;
    
    public List<RmPurchaseReceiptBatchResponseModel> History { get; set; } = new();
}
