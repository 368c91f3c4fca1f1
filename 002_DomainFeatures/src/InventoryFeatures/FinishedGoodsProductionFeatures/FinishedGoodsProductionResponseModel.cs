/*
 * Shapes production records and their raw-material consumption lines for the client, carrying
 * display fields such as codes, names, category and unit next to the ids.
 */
namespace Domain.Features.InventoryFeatures.FinishedGoodsProductionFeatures
{
    public class FinishedGoodsProductionResponseModel
    {
        public int Id { get; set; }
        public string ProductionNo { get; set; } = string.Empty;
        public int ProductId { get; set; }
        public string ProductCode { get; set; } = string.Empty;
        public string ProductName { get; set; } = string.Empty;
        public string? CategoryName { get; set; }
        public string? UnitName { get; set; }
        public DateOnly ProductionDate { get; set; }
        public decimal ProducedQty { get; set; }
        public decimal DamagedQty { get; set; }
        /// <summary>
        /// A plain settable value that is filled by whoever builds the model; nothing here computes
        /// it from ProducedQty and DamagedQty.
        /// </summary>
        public decimal NetGoodQty { get; set; }
     
        public int? InspectorStaffId { get; set; }
        public string? InspectorStaffCode { get; set; }
        public string? InspectorStaffName { get; set; }
        /// <summary>
        /// Gives "code - name" when the code has non-whitespace text, otherwise the name, otherwise
        /// empty. For example, code "ST-01" with name "QC Lead" gives "ST-01 - QC Lead", code
        /// "ST-01" with a null name gives "ST-01 - ", and a blank code with a null name gives "".
        /// </summary>
        public string? InspectorDisplayText => !string.IsNullOrWhiteSpace(InspectorStaffCode) ? $"{InspectorStaffCode} - {InspectorStaffName}" : InspectorStaffName ?? string.Empty;
        
        public string? WasteRemark { get; set; }
        public string? Remark { get; set; }
        public bool DelFg { get; set; }
        public DateTime CreatedDate { get; set; }
        public int CreatedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public int? ModifiedBy { get; set; }
        public bool IsRmLinked { get; set; }
}

    /// <summary>
    /// One raw-material line of a production. RmWithdrawalId and IssueNo are nullable for lines
    /// that have no withdrawal.
    /// </summary>
    public class ProductionRmConsumptionResponseModel
    {
        public int Id { get; set; }
        public int FinishedGoodsProductionId { get; set; }
        public int? RmWithdrawalId { get; set; }
        public string? IssueNo { get; set; }
        public int RawMaterialId { get; set; }
        public string RawMaterialCode { get; set; } = string.Empty;
        public string RawMaterialName { get; set; } = string.Empty;
        public decimal UsedQty { get; set; }
        public string? Remark { get; set; }
    }
}
