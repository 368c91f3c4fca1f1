using System;
using System.IO;
using Microsoft.Extensions.Configuration;
using Shared;

namespace SmartLedgerAPP.Services;

/// <summary>
/// Desktop-app configuration helpers. Reads the "Stage" key from appsettings.json and then loads
/// the matching custom-setting-{stage}.json into the shared <see cref="CustomSettingModel"/>.
/// </summary>
public static class ConfigurationExtension
{
    public static CustomSettingModel LoadStageConfig()
    {
        // Config files sit in the project's Config folder, four levels above the output directory.
        var projectDir = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", ".."));

        var mainPath = Path.Combine(projectDir, "Config", "appsettings.json");
        var builder = new ConfigurationBuilder()
            .AddJsonFile(mainPath, optional: false, reloadOnChange: false);
        // The stage is lower-cased, so "Dev" and "dev" both select custom-setting-dev.json.
        var env = builder.Build().GetSection("Stage")?.Value?.ToLower();
        if (string.IsNullOrEmpty(env))
            throw new Exception("The 'Stage' key is missing or empty in appsettings.json.");

        var customPath = Path.Combine(projectDir, "Config", $"custom-setting-{env}.json");
        // Added to the same builder, so keys in the stage file override those in appsettings.json;
        // both files are required and a missing one throws.
        builder.AddJsonFile(customPath, optional: false, reloadOnChange: false);

        // Falls back to a default model when nothing in the files binds to it.
        return builder.Build().Get<CustomSettingModel>() ?? new CustomSettingModel();
    }
}
