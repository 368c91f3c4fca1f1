/*
 * Holds one editable line of a raw material purchase: the chosen category and material,
 * quantities, price, discount, deposit, expected arrival date and remark. The caller passes in the
 * category and material option lists, and the row keeps them as given. The row also keeps its own
 * filtered material list, which is rebuilt whenever the category changes. Changing a money or
 * quantity input raises change notices for the computed totals, so bound views refresh.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Domain.Features.MasterSetupFeatures.CategoryFeatures;
using Domain.Features.MasterSetupFeatures.RawMaterialFeatures;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace SmartLedgerAPP.Features.InventoryFeatures.RmPurchaseFeatures
{
    // RM = Raw Material
    public partial class RmPurchaseItemRowViewModel : ObservableObject
    {
        // ── Row identity ──
        [ObservableProperty]
        private int _id;

        // ── Reactive fields ──
        [ObservableProperty]
        private CategoryResponseModel? _selectedCategory;

        [ObservableProperty]
        private RawMaterialResponseModel? _selectedRawMaterial;

        [ObservableProperty]
        private decimal? _requestedQty;

        [ObservableProperty]
        private decimal? _orderedQty;

        [ObservableProperty]
        private decimal? _unitPrice;

        [ObservableProperty]
        private decimal? _discount;

        [ObservableProperty]
        private decimal? _depositPaid;

        [ObservableProperty]
        private DateTime? _expectedArrivalDate;

        [ObservableProperty]
        private string? _remark;

        // ── Options sources ──
        public ObservableCollection<CategoryResponseModel> CategoryOptions { get; }

        public ObservableCollection<RawMaterialResponseModel> RawMaterialOptions { get; }

        public ObservableCollection<RawMaterialResponseModel> FilteredRawMaterialOptions { get; } = new();

        public RmPurchaseItemRowViewModel(
            ObservableCollection<CategoryResponseModel> categoryOptions,
            ObservableCollection<RawMaterialResponseModel> rawMaterialOptions)
        {
            CategoryOptions = categoryOptions;
            RawMaterialOptions = rawMaterialOptions;
        }

        // ── Computed fields ──
        public decimal Subtotal =>
            (OrderedQty ?? 0m) * (UnitPrice ?? 0m) - (Discount ?? 0m);

        /// <summary>
        /// Subtotal is not clamped, but the balance is floored at zero; for example, 10 × 5 − 5
        /// gives a subtotal of 45, and a deposit of 50 gives a balance of 0, not −5.
        /// </summary>
        public decimal BalanceDue =>
            Math.Max(Subtotal - (DepositPaid ?? 0m), 0m);

        public string RawMaterialPlaceholder =>
            SelectedCategory is null ? "အမျိုးအစား ဦးစွာ ရွေးပါ" : "ကုန်ကြမ်း ရွေးချယ်ပါ";

        // ── Property-changed handlers ──
        partial void OnSelectedCategoryChanged(CategoryResponseModel? value)
        {
            // The placeholder has no backing field, so it only refreshes in a view when this
            // notice is raised here.
            OnPropertyChanged(nameof(RawMaterialPlaceholder));

            // A material that already belongs to the new category is kept; any other selection is
            // dropped so the row never pairs a material with the wrong category.
            if (SelectedRawMaterial is not null && SelectedRawMaterial.CategoryId != value?.Id)
                SelectedRawMaterial = null;

            RefreshFilteredRawMaterials();
        }

        private void RefreshFilteredRawMaterials()
        {
            // The same collection instance is cleared and refilled rather than replaced, so
            // anything bound to this property keeps receiving updates.
            FilteredRawMaterialOptions.Clear();
            if (SelectedCategory is null) return;
            foreach (var rm in RawMaterialOptions.Where(x => x.CategoryId == SelectedCategory.Id))
                FilteredRawMaterialOptions.Add(rm);
        }

        /// <summary>
        /// Subtotal and BalanceDue are computed on read, so every input they use must raise their
        /// notices itself.
        /// </summary>
        partial void OnOrderedQtyChanged(decimal? value)
        {
            OnPropertyChanged(nameof(Subtotal));
            OnPropertyChanged(nameof(BalanceDue));
        }

        partial void OnUnitPriceChanged(decimal? value)
        {
            OnPropertyChanged(nameof(Subtotal));
            OnPropertyChanged(nameof(BalanceDue));
        }

        partial void OnDiscountChanged(decimal? value)
        {
            OnPropertyChanged(nameof(Subtotal));
            OnPropertyChanged(nameof(BalanceDue));
        }

        /// <summary>
        /// The deposit does not enter Subtotal, so only the balance is announced.
        /// </summary>
        partial void OnDepositPaidChanged(decimal? value)
        {
            OnPropertyChanged(nameof(BalanceDue));
        }
    }
}
