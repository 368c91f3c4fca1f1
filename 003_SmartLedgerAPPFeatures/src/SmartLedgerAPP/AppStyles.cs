using System;
using Avalonia.Controls;
using Avalonia.Styling;
using StyleSheets = CompiledAvaloniaXaml.DataListStyles;

namespace SmartLedgerAPP;

// The style sheets are written as C# Populate… methods; these hosts let App.axaml attach them
// (the XAML compiler hands each constructor its service provider).

/// <summary>Global look (CompiledAvaloniaXaml/DataListStyles.cs) and the TimePicker theme.</summary>
public class GlobalStyles : Styles
{
    public GlobalStyles(IServiceProvider serviceProvider)
    {
        StyleSheets.PopulateGlobalStyles(serviceProvider, this);
        Resources[typeof(TimePicker)] = StyleSheets.BuildTimePickerTheme(serviceProvider);
    }
}

/// <summary>List tables (src/DataListStyle.axaml.cs).</summary>
public class DataListTableStyles : Styles
{
    public DataListTableStyles(IServiceProvider serviceProvider) => global::DataListStyles.Populate(serviceProvider, this);
}

/// <summary>Shell header.</summary>
public class HeaderStyles : Styles
{
    public HeaderStyles(IServiceProvider serviceProvider) => StyleSheets.PopulateHeaderStyles(serviceProvider, this);
}

/// <summary>Login page.</summary>
public class LoginStyles : Styles
{
    public LoginStyles(IServiceProvider serviceProvider) => StyleSheets.PopulateLoginStyles(serviceProvider, this);
}

/// <summary>Result, confirm and delete dialogs.</summary>
public class ResultDialogStyles : Styles
{
    public ResultDialogStyles(IServiceProvider serviceProvider) => StyleSheets.PopulateResultDialogStyles(serviceProvider, this);
}

/// <summary>Create/Edit dialogs.</summary>
public class SetupFormStyles : Styles
{
    public SetupFormStyles(IServiceProvider serviceProvider) => StyleSheets.PopulateSetupFormStyles(serviceProvider, this);
}

/// <summary>
/// A Light or Dark theme dictionary: the palette-* colours, shadows and opacities written in
/// App.axaml, and the color-*/brush-* brushes built from them on first use.
/// </summary>
public class ThemePalette : ResourceDictionary
{
    public ThemePalette() => StyleSheets.PopulateThemeBrushes(this);
}
