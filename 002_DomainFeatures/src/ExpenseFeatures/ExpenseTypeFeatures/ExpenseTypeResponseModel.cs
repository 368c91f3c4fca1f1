/*
 * Read model for an expense type, filled by the service's projection; DelFg marks soft-deleted
 * rows, which appear only when a caller asks to include them.
 */
namespace Domain.Features.ExpenseFeatures.ExpenseTypeFeatures
{
    public class ExpenseTypeResponseModel
    {
        public long Id { get; set; }

        public string ExpenseTypeCode { get; set; } = string.Empty;

        public string ExpenseTypeName { get; set; } = string.Empty;

        public string? Remark { get; set; }

        public bool DelFg { get; set; }

        public DateTime CreatedDate { get; set; }

        public int? CreatedBy { get; set; }

        public DateTime? ModifiedDate { get; set; }

        public int? ModifiedBy { get; set; }
    }
}
