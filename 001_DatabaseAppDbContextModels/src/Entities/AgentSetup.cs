/*
 * Maps to table agent_setup. The Village navigation is tied to TownshipList through VillageId by
 * convention, because OnModelCreating does not configure it.
 */
namespace Database.AppDbContextModels;

public partial class AgentSetup
{
    public int Id { get; set; }
    public string AgentCode { get; set; } = null!;
    public string AgentName { get; set; } = null!;
    public string? AgentType { get; set; }
    public string? Phone { get; set; }
    public string? ContactPerson { get; set; }
    public int? VillageId { get; set; }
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
    /// This navigation is optional because VillageId is nullable.
    /// </summary>
    public virtual TownshipList? Village { get; set; }
}
