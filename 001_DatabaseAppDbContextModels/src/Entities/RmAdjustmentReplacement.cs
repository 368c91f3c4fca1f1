/*
 * Maps to table rm_adjustment_replacement. RmAdjustmentId has no navigation, while OnModelCreating
 * configures ReceivedBy as an optional key to Staff.
 */
namespace Database.AppDbContextModels;

public partial class RmAdjustmentReplacement
{
    public int Id { get; set; }
    public int RmAdjustmentId { get; set; }
    public DateOnly ReplacementDate { get; set; }
    public decimal ReplacedQty { get; set; }
    public int? ReceivedBy { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }

    public virtual Staff? ReceivedByNavigation { get; set; }
}
