/*
 * Input for writing off damaged product stock by hand. The service repeats the product and
 * quantity checks from these attributes before it changes any stock.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.InventoryFeatures.ProductStockBalanceFeatures
{
    public class ProductManualDamageRequestModel
    {
        public int Id { get; set; }


        [Required(ErrorMessage = "ထုတ်ကုန် ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
        public int ProductId { get; set; }

        [Range(0.0001, double.MaxValue, ErrorMessage = "အပျက်အစီး ပမာဏ သည် ၀ ထက် ကြီးရပါမည်။")]
        public decimal DamagedQty { get; set; }
        /// <summary>
        /// When left at its default value, the service fills this with the date of its current
        /// Myanmar time.
        /// </summary>
        public DateOnly DamageDate { get; set; }

        [StringLength(255, ErrorMessage = "အကြောင်းအရင်း သည် စာလုံးရေ ၂၅၅ ထက် မကျော်လွန်ရပါ။")]
        public string? Reason { get; set; }
        public string? Remark { get; set; }

        public int CreatedBy { get; set; }
        public int? ModifiedBy { get; set; }
    }
}
