/*
 * Full raw-material record sent to clients. It carries category and unit names next to their ids,
 * the minimum stock level, the DelFg flag that DeleteRawMaterialAsync sets, and the creation and
 * modification audit fields.
 */
namespace Domain.Features.MasterSetupFeatures.RawMaterialFeatures
{
    public class RawMaterialResponseModel
    {
        #region Public Properties

        public int Id { get; set; }

        public string RmCode { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;


        public int? CategoryId { get; set; }
        public string? CategoryName { get; set; }

        public int? UnitId { get; set; }
        public string? UnitName { get; set; }

        public decimal MinStockLevel { get; set; }

        public string? Remark { get; set; }

        public bool DelFg { get; set; }

        public DateTime CreatedDate { get; set; }
        public int CreatedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public int? ModifiedBy { get; set; }
        #endregion
    }
}
