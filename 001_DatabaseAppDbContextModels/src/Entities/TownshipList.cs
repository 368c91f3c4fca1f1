/*
 * Maps to table township_list. AgentSetup.Village points here through VillageId. DeliveryFee is
 * stored with scale 2, and VillageCode is a string kept apart from Id.
 */
namespace Database.AppDbContextModels;

public partial class TownshipList
{
    public int Id { get; set; }
    public string VillageCode { get; set; } = null!;
    public string Name { get; set; } = null!;
    public string TownshipName { get; set; } = null!;
    public decimal DeliveryFee { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
