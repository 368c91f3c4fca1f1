/*
 * Defines the data shapes for expense records: a request model for create and update, a response
 * model that adds computed display labels, and a list request that carries paging settings and a
 * soft-delete filter. ExpenseRecordService.ValidateRequest repeats the title, type, amount, tax,
 * payee and payment-method rules in code, so the service does not rely on these attributes being
 * evaluated.
 */
using System.ComponentModel.DataAnnotations;
using Shared;

namespace Domain.Features.ExpenseFeatures.ExpenseRecordFeatures;

/// <summary>
/// Request model for creating or updating an expense record.
/// </summary>
public class ExpenseRecordRequestModel
{
    /// <summary>
    /// Left at zero on create. The service's update path rejects any Id of zero or less before it
    /// reads the database.
    /// </summary>
    public int Id { get; set; }

    public DateOnly ExpenseDate { get; set; }

    /// <summary>
    /// A blank status becomes Draft on create and leaves the stored status unchanged on update.
    /// </summary>
    public string Status { get; set; } = "Draft";

    [Required(ErrorMessage = "အသုံးစရိတ် ခေါင်းစဉ် ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
    [StringLength(150, ErrorMessage = "အသုံးစရိတ် ခေါင်းစဉ် သည် စာလုံးရေ ၁၅၀ ထက် မကျော်လွန်ရပါ။")]
    public string ExpenseTitle { get; set; } = string.Empty;

    [Required(ErrorMessage = "အသုံးစရိတ် အမျိုးအစား ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
    public string ExpenseType { get; set; } = "OtherExpense";

    public string? Description { get; set; }

    /// <summary>
    /// This attribute requires at least 0.01, while the service only rejects values at or below
    /// zero, so 0.005 fails here but passes there.
    /// </summary>
    [Range(0.01, double.MaxValue, ErrorMessage = "ပမာဏ သည် ၀ ထက် ကြီးရပါမည်။")]
    public decimal Amount { get; set; }

    [Range(0, double.MaxValue, ErrorMessage = "အခွန် သည် ၀ ထက် နည်း၍ မရပါ။")]
    public decimal Tax { get; set; }

    [Required(ErrorMessage = "ငွေပေးရမည့်သူ အမည် ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
    [StringLength(150, ErrorMessage = "ငွေပေးရမည့်သူ အမည် သည် စာလုံးရေ ၁၅၀ ထက် မကျော်လွန်ရပါ။")]
    public string PayeeName { get; set; } = string.Empty;

    public string? PayeeAddress { get; set; }

    [Required(ErrorMessage = "ငွေပေးချေမှု နည်းလမ်း ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
    public string PaymentMethod { get; set; } = "Cash";

    public string? CashBankAccount { get; set; }

    public string? ReferenceNo { get; set; }

    public string? Department { get; set; }

    public string? Remark { get; set; }

    /// <summary>
    /// The service stores zero as no creator (null), and reads map a null creator back to zero.
    /// </summary>
    public int CreatedBy { get; set; }

    public int? ModifiedBy { get; set; }
}

/// <summary>
/// Response model for an expense record.
/// </summary>
public class ExpenseRecordResponseModel
{
    public int Id { get; set; }

    public string ExpenseNo { get; set; } = string.Empty;

    public DateOnly ExpenseDate { get; set; }

    public string ExpenseTitle { get; set; } = string.Empty;

    public string ExpenseType { get; set; } = string.Empty;
    /// <summary>
    /// Maps the five named type codes to their labels. OtherExpense and any unrecognised code fall
    /// through to the last, default label.
    /// </summary>
    public string ExpenseTypeDisplay => ExpenseType switch
    {
        "ProductionExpense" => "ထုတ်လုပ်မှု အသုံးစရိတ်",
        "SellingExpense" => "ရောင်းချမှု အသုံးစရိတ်",
        "AdministrativeExpense" => "အုပ်ချုပ်ရေး အသုံးစရိတ်",
        "TransportationExpense" => "သယ်ယူပို့ဆောင်ရေး အသုံးစရိတ်",
        "MaintenanceExpense" => "ပြုပြင်ထိန်းသိမ်းမှု အသုံးစရိတ်",
        _ => "အခြား အသုံးစရိတ်"
    };

    public string? Description { get; set; }

    public decimal Amount { get; set; }

    public decimal Tax { get; set; }

    public decimal TotalAmount { get; set; }

    public string PayeeName { get; set; } = string.Empty;

    public string? PayeeAddress { get; set; }

    // PaymentMethod raw value
    public string PaymentMethod { get; set; } = string.Empty;

    public string? CashBankAccount { get; set; }

    public string? ReferenceNo { get; set; }

    public string? Department { get; set; }

    public string Status { get; set; } = "Draft";
    /// <summary>
    /// Only Paid and Rejected get their own labels; Draft and every other value share the default
    /// label.
    /// </summary>
    public string StatusDisplay => Status switch
    {
        "Paid" => "ပေးချေပြီး",
        "Rejected" => "ပယ်ချပြီး",
        _ => "မူကြမ်း"
    };

    public string? Remark { get; set; }

    /// <summary>
    /// True for soft-deleted rows, which appear in list results only when IncludeDeleted is set.
    /// </summary>
    public bool DelFg { get; set; }

    public DateTime CreatedDate { get; set; }

    public int CreatedBy { get; set; }

    public DateTime? ModifiedDate { get; set; }

    public int? ModifiedBy { get; set; }
}

/// <summary>
/// Request model for listing expense records.
/// </summary>
public class ExpenseRecordListRequestModel
{
    public PageSettingModel PageSetting { get; set; } = new();

    public string? SearchKeyword { get; set; }

    /// <summary>
    /// Passed to the service's query builder; false limits results to rows whose DelFg is false.
    /// </summary>
    public bool IncludeDeleted { get; set; } = false;
}
