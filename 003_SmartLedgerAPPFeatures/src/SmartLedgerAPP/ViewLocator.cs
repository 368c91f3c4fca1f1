/*
 * Resolves a view for any ViewModelBase by swapping "ViewModel" for "View" in its full type name
 * and creating that control by reflection, or shows a Not Found text block.
 */
#nullable enable
using System;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using SmartLedgerAPP.ViewModels;

namespace SmartLedgerAPP;

[RequiresUnreferencedCode("Default implementation of ViewLocator involves reflection which may be trimmed away.", Url = "https://docs.avaloniaui.net/docs/concepts/view-locator")]
public class ViewLocator : IDataTemplate
{
    public Control? Build(object? param)
    {
        if (param is null)
        {
            return null;
        }

        // Every occurrence is replaced: SmartLedgerAPP.ViewModels.HomeViewModel becomes
        // SmartLedgerAPP.Views.HomeView.
        var name = param.GetType().FullName!.Replace("ViewModel", "View", StringComparison.Ordinal);
        var type = Type.GetType(name);

        if (type != null)
        {
            return (Control)Activator.CreateInstance(type)!;
        }

        return new TextBlock { Text = "Not Found: " + name };
    }

    public bool Match(object? data)
    {
        return data is ViewModelBase;
    }
}
