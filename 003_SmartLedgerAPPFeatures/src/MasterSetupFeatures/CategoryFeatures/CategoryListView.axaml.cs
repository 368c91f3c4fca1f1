/*
 * Code-behind for an Avalonia user control whose only code is a constructor that loads its paired
 * XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;
using SmartLedgerAPP.Features.Reusable.DataList;

namespace SmartLedgerAPP.Features.MasterSetupFeatures.CategoryFeatures;

public partial class CategoryListView : UserControl
{
    public CategoryListView()
    {
        // Builds the controls declared in the markup, so named elements can be used only after
        // this call.
        InitializeComponent();
    }
}
