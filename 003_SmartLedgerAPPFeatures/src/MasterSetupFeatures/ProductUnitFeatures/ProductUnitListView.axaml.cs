/*
 * Code-behind for an Avalonia user control with no logic beyond its markup.
 */
using Avalonia.Controls;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.ProductUnitFeatures
{
    public partial class ProductUnitListView : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the control's content from its paired XAML.
        /// </summary>
        public ProductUnitListView() => InitializeComponent();
    }
}
