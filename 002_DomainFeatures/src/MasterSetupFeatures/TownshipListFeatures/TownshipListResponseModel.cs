using System;

namespace Domain.Features.MasterSetupFeatures.TownshipListFeatures
{
    /// <summary>
    /// Flat read model for both single fetch and paging. CreatedBy is an int here, so a null
    /// creator in the table shows up as 0.
    /// </summary>
    public class TownshipListResponseModel
    {
        // Primary Key for Selection
        public int Id { get; set; }

        // Mapping to DB: VillageCode
        public string VillageCode { get; set; } = string.Empty;

        // Mapping to DB: Name
        public string Name { get; set; } = string.Empty;

        // Mapping to DB: TownshipName
        public string TownshipName { get; set; } = string.Empty;

        // Mapping to DB: DeliveryFee
        public decimal DeliveryFee { get; set; }

        // Mapping to DB: Remark
        public string? Remark { get; set; }

        // Mapping to DB: DelFg
        public bool DelFg { get; set; }

        // Mapping to DB: CreatedDate
        public DateTime CreatedDate { get; set; }

        // Mapping to DB: CreatedBy
        public int CreatedBy { get; set; }

        // Mapping to DB: ModifiedDate
        public DateTime? ModifiedDate { get; set; }

        // Mapping to DB: ModifiedBy
        public int? ModifiedBy { get; set; }

    }
}
