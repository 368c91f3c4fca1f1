/*
 * Full product record returned to clients. It holds the code and name, category and unit ids next
 * to their names, the remark, the DelFg flag, and the creation and modification audit fields, with
 * the modification pair nullable.
 */
namespace Domain.Features.MasterSetupFeatures.PurifiedWaterProductFeatures
{
    public class PurifiedWaterProductResponseModel
    {
        #region Public Properties

        public int Id { get; set; }

        public string ProductCode { get; set; } = string.Empty;

        public string ProductName { get; set; } = string.Empty;


        public int? CategoryId { get; set; }
        public string? CategoryName { get; set; }

        public int? UnitId { get; set; }
        public string? UnitName { get; set; }

        public string? Remark { get; set; }

        public bool DelFg { get; set; }

        public DateTime CreatedDate { get; set; }
        public int CreatedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public int? ModifiedBy { get; set; }
        #endregion
    }
}
