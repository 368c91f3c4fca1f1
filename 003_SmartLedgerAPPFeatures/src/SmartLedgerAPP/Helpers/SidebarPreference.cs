/*
 * Keeps the sidebar's collapsed state as the text True or False in a file under the user's
 * application-data folder.
 */
using System;
using System.IO;

namespace SmartLedgerAPP.Helpers;

/// <summary>Whether the user collapsed the sidebar, kept in the user's application data.</summary>
public static class SidebarPreference
{
    private static readonly string SettingPath =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SmartLedgerAPP", "sidebar-collapsed");

    /// <summary>
    /// A missing file reads as expanded, and so does any trimmed text other than True.
    /// </summary>
    public static bool IsCollapsed => File.Exists(SettingPath) && File.ReadAllText(SettingPath).Trim() == bool.TrueString;

    public static void Save(bool isCollapsed)
    {
        // The folder is created first so the write has somewhere to go.
        Directory.CreateDirectory(Path.GetDirectoryName(SettingPath)!);
        File.WriteAllText(SettingPath, isCollapsed.ToString());
    }
}
