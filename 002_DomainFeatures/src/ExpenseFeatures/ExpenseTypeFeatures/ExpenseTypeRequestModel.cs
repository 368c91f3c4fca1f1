/*
 * Input for creating or updating an expense type; the name is required and capped at 200
 * characters, and an Id above zero keeps the duplicate-name check from matching this record.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.ExpenseFeatures.ExpenseTypeFeatures
{
    public class ExpenseTypeRequestModel
    {
        public long Id { get; set; }

        public string ExpenseTypeCode { get; set; } = string.Empty;

        [Required(ErrorMessage = "Expense type name is required.")]
        [StringLength(200)]
        public string ExpenseTypeName { get; set; } = string.Empty;

        public string? Remark { get; set; }

        public int? CreatedBy { get; set; }

        public int? ModifiedBy { get; set; }
    }
}
