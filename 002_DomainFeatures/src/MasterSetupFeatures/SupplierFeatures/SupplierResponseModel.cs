/*
 * Shapes supplier data for output, including audit fields and linked supply categories, with
 * read-only computed properties for dropdown text, a status label chosen by IsActive and a joined
 * category list.
 */
namespace Domain.Features.MasterSetupFeatures.SupplierFeatures
{
    public class SupplierResponseModel
    {
        public int Id { get; set; }

        public string SupplierCode { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public string? ContactPerson { get; set; }

        public string? Phone { get; set; }

        public string? Email { get; set; }

        public string? Address { get; set; }

        public string? BankAccountDetails { get; set; }

        public string? PaymentCurrency { get; set; }

        public decimal? ExchangeRate { get; set; }

        public string? Remark { get; set; }

        public bool IsActive { get; set; }

        public bool DelFg { get; set; }

        public DateTime CreatedDate { get; set; }

        public int CreatedBy { get; set; }

        public DateTime? ModifiedDate { get; set; }

        public int? ModifiedBy { get; set; }

        /// <summary>
        /// Display text for dropdowns and UI display
        /// </summary>
        public string DisplayText => Name;

        /// <summary>
        /// Status display with Burmese language
        /// </summary>
        public string StatusDisplay => IsActive ? "အသက်ဝင်" : "ရပ်နား";

        /// <summary>
        /// Starts empty, so SupplyCategoryDisplay sees a list unless a caller assigns null.
        /// </summary>
        public List<SupplierSupplyCategoryResponseModel> SupplyCategories { get; set; } = new();

        /// <summary>
        /// Joins category names with a comma and a space, so names Rice and Oil give "Rice, Oil",
        /// while an empty list gives "-".
        /// </summary>
        public string SupplyCategoryDisplay =>
            SupplyCategories.Count == 0
                ? "-"
                : string.Join(", ", SupplyCategories.Select(c => c.Name));
    }

    public class SupplierSupplyCategoryResponseModel
    {
        public int CategoryId { get; set; }

        public string CateCode { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Combines name and code, so Name Rice with CateCode C01 gives "Rice (C01)".
        /// </summary>
        public string DisplayText => $"{Name} ({CateCode})";
    }
}
