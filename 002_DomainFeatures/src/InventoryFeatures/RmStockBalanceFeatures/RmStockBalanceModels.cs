/*
 * Request and response shapes for the raw-material stock balance, manual damage and stock ledger
 * endpoints. The list request carries search and paging settings. The damage request carries
 * validation attributes whose messages are the same ones the service returns from its own checks.
 * The ledger response describes one movement each, with its signed quantity and the balance after
 * it.
 */
using System.ComponentModel.DataAnnotations;
using Shared;

namespace Domain.Features.InventoryFeatures.RmStockBalanceFeatures;

public class RmStockBalanceListRequestModel
{
    public string? SearchKeyword { get; set; }
    /// <summary>
    /// When true, the paged query also returns soft-deleted rows; the service passes it straight to
    /// GetQuery.
    /// </summary>
    public bool IncludeDeleted { get; set; } = false;
    /// <summary>
    /// Initialised so the service can hand PageSetting to Search, Sort and ToPageResponse without a
    /// null check.
    /// </summary>
    public PageSettingModel PageSetting { get; set; } = new();
}

public class RmStockBalanceResponseModel
{
    public int Id { get; set; }
    public int RawMaterialId { get; set; }
    public string RmCode { get; set; } = string.Empty;
    public string RmName { get; set; } = string.Empty;
    public string? CategoryName { get; set; }
    public string? UnitName { get; set; }
    public decimal CurrentBalance { get; set; }
    public decimal TotalReceived { get; set; }
    public decimal TotalWithdrawn { get; set; }
    public decimal TotalDamaged { get; set; }
    public decimal TotalReplaced { get; set; }
    public decimal PendingReplacementQty { get; set; }
    public decimal MinStockLevel { get; set; }
    public string Status { get; set; } = string.Empty;
    public string? Remark { get; set; }
}

public class RmManualDamageRequestModel
{
    public int Id { get; set; }

    /// <summary>
    /// The service separately rejects an id of zero or below, returning this same message.
    /// </summary>
    [Required(ErrorMessage = "ကုန်ကြမ်း ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
    public int RawMaterialId { get; set; }

    /// <summary>
    /// Range is declared with double bounds; the service also rejects a quantity of 0 or below with
    /// the same message.
    /// </summary>
    [Range(0.0001, double.MaxValue, ErrorMessage = "အပျက်အစီး ပမာဏ သည် ၀ ထက် ကြီးရပါမည်။")]
    public decimal DamagedQty { get; set; }

    /// <summary>
    /// If left at its default value, the service fills in today's date from the Myanmar clock.
    /// </summary>
    public DateOnly DamageDate { get; set; }

    [StringLength(255, ErrorMessage = "အကြောင်းအရင်း သည် စာလုံးရေ ၂၅၅ ထက် မကျော်လွန်ရပါ။")]
    public string? Reason { get; set; }

    public string? Remark { get; set; }
    /// <summary>
    /// Copied onto the damage entity and passed to the ledger posting as the acting user.
    /// </summary>
    public int CreatedBy { get; set; }
    public int? ModifiedBy { get; set; }
}

public class RmManualDamageResponseModel
{
    public int Id { get; set; }
    public int RawMaterialId { get; set; }
    public string RmCode { get; set; } = string.Empty;
    public string RmName { get; set; } = string.Empty;
    public decimal DamagedQty { get; set; }
    public DateOnly DamageDate { get; set; }
    public string? Reason { get; set; }
    public string? Remark { get; set; }
}

public class RmStockLedgerRequestModel
{
    public int RawMaterialId { get; set; }
    /// <summary>
    /// Optional filter, matched against ledger movement types such as the DAMAGE type the damage
    /// path posts.
    /// </summary>
    public string? MovementType { get; set; }
    public DateOnly? FromDate { get; set; }
    public DateOnly? ToDate { get; set; }
}

public class RmStockLedgerResponseModel
{
    public int Id { get; set; }
    public int RawMaterialId { get; set; }
    public string RmCode { get; set; } = string.Empty;
    public string RmName { get; set; } = string.Empty;
    public string MovementType { get; set; } = string.Empty;
    /// <summary>
    /// For a manual damage, this is rm_manual_damage and SourceId is the damage row's id.
    /// </summary>
    public string SourceTable { get; set; } = string.Empty;
    public int SourceId { get; set; }
    /// <summary>
    /// Signed change: the damage path posts a negative quantity, so a damage of 5 appears here as
    /// -5.
    /// </summary>
    public decimal QtyChange { get; set; }
    public decimal BalanceAfter { get; set; }
    public DateOnly MovementDate { get; set; }
    public string? Remark { get; set; }
    public DateTime CreatedDate { get; set; }
}
