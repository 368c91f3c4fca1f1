/*
 * Holds the input for creating or updating a finished-goods production, together with the
 * raw-material consumption lines used by it.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.InventoryFeatures.FinishedGoodsProductionFeatures
{
    public class FinishedGoodsProductionRequestModel
    {
        public int Id { get; set; }
        public string? ProductionNo { get; set; }

        [Required(ErrorMessage = "ထုတ်ကုန် ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
        public int ProductId { get; set; }
        public DateOnly ProductionDate { get; set; }

        /// <summary>
        /// The Range bounds are doubles checked against a decimal, and 0.0001 is the smallest
        /// accepted value, so 0 fails.
        /// </summary>
        [Range(0.0001, double.MaxValue, ErrorMessage = "ထုတ်လုပ် ပမာဏ သည် ၀ ထက် ကြီးရပါမည်။")]
        public decimal ProducedQty { get; set; }

        /// <summary>
        /// Unlike ProducedQty, zero is accepted here, and only negatives fail.
        /// </summary>
        [Range(0, double.MaxValue, ErrorMessage = "ပျက်စီး ပမာဏ သည် ၀ ထက် ငယ်၍ မရပါ။")]
        public decimal DamagedQty { get; set; }

        public int? InspectorStaffId { get; set; }
        public string? WasteRemark { get; set; }
        public string? Remark { get; set; }
        public int CreatedBy { get; set; }
        public int? ModifiedBy { get; set; }
        /// <summary>
        /// Starts as an empty list, so a request without consumptions has zero lines instead of
        /// null.
        /// </summary>
        public List<ProductionRmConsumptionRequestModel> RmConsumptions { get; set; } = new List<ProductionRmConsumptionRequestModel>();
    }


    public class ProductionRmConsumptionRequestModel
    {
        /// <summary>
        /// Nullable, so a consumption line can be sent without a withdrawal id.
        /// </summary>
        public int? RmWithdrawalId { get; set; }
        public int RawMaterialId { get; set; }
        public decimal UsedQty { get; set; }
        public string? Remark { get; set; }
    }
}
