/*
 * Maps to table staff. RmPurchaseReceipt and RmAdjustmentReplacement point here through
 * ReceivedBy, and GetQuery left-joins this table as a production's inspector.
 */
namespace Database.AppDbContextModels;

public partial class Staff
{
    public int Id { get; set; }
    public string StaffCode { get; set; } = null!;
    /// <summary>
    /// This is nullable, so InspectorStaffName can be null even when the staff row exists.
    /// </summary>
    public string? Name { get; set; }
    public DateOnly Dob { get; set; }
    public string Gender { get; set; } = null!;
    public string Nrc { get; set; } = null!;
    public string Position { get; set; } = null!;
    public DateOnly JoinDate { get; set; }
    public string Address { get; set; } = null!;
    public string Phone { get; set; } = null!;
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
