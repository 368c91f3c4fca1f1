/*
 * Read-only shape for a product picker: id, code, name, optional category and unit, a suggested
 * price, and DisplayText, which joins the code and the name.
 */
namespace Domain.Features.MasterSetupFeatures.PurifiedWaterProductFeatures
{
    public class ProductLookupResponseModel
    {
        #region public Property(s)
        public int Id { get; set; }

        public string ProductCode { get; set; } = string.Empty;

        public string ProductName { get; set; } = string.Empty;


        public int? CategoryId { get; set; }
        public string? CategoryName { get; set; }

        public int? UnitId { get; set; }
        public string? UnitName { get; set; }

        public decimal SuggestionPrice { get; set; }

        /// <summary>
        /// Built on each read. For example, code "P001" and name "Water" give "P001 - Water", and
        /// an empty code gives " - Water".
        /// </summary>
        public string DisplayText => $"{ProductCode} - {ProductName}";
        #endregion
    }
}
