/*
 * Holds one raw-material usage line for production and exposes its used quantity as both an
 * observable decimal and an editable text. Setting the text parses it into UsedQty and raises a
 * change notice for the text.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Globalization;

namespace SmartLedgerAPP.Features.InventoryFeatures.FinishedGoodsProductionFeatures
{
    public partial class ProductionRmConsumptionLineModel : ObservableObject
    {
        [ObservableProperty]
        private decimal _usedQty;

        public int? RmWithdrawalId { get; set; }
        public string? IssueNo { get; set; }
        public int RawMaterialId { get; set; }
        public string? RawMaterialCode { get; set; } = string.Empty;
        public string? RawMaterialName { get; set; } = string.Empty;
        public string? Remark { get; set; }
        public string? UsedQtyText
        {
            // Shows the stored decimals, e.g. 12.4 as "12.4"; zero shows blank.
            get => UsedQty == 0m ? string.Empty : UsedQty.ToString("0.############################", CultureInfo.InvariantCulture);
            set
            {
                var decimalValue = ParseQuantity(value);
                // Blank or unparsable text becomes zero. If that equals the current value, no
                // property or notification changes.
                if (UsedQty == decimalValue) return;
                UsedQty = decimalValue;
                OnPropertyChanged(nameof(UsedQtyText));
            }
        }
        private static decimal ParseQuantity(string? value)
        {
            if (string.IsNullOrWhiteSpace(value)) return 0m;
            // Commas are removed before parsing, so "1,250.5" becomes 1250.5.
            return decimal.TryParse(value.Replace(",", string.Empty).Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var result)
                ? result
                : 0m;
        }
    }
}
