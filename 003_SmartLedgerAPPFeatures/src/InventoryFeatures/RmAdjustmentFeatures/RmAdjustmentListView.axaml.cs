/*
 * Avalonia user control whose constructor just loads its XAML-defined layout, with no state or
 * event handling of its own.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Input;
using Avalonia.VisualTree;
using SmartLedgerAPP.Features.InventoryFeatures.RmAdjustmentFeatures;

namespace SmartLedgerAPP.Features.InventoryFeatures.RmAdjustmentFeatures;

public partial class RmAdjustmentListView : UserControl
{
    /// <summary>
    /// InitializeComponent builds the visual tree from the paired XAML, so named controls exist
    /// only after this call.
    /// </summary>
    public RmAdjustmentListView() { InitializeComponent(); }
}
