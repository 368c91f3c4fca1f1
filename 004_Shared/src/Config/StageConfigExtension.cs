using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;

namespace Shared.Config
{
    public static class StageConfigExtension
    {
        /// <summary>
        /// Reads "Stage" and adds custom-setting-{stage}.json (required) on top of appsettings, so the
        /// stage's keys win; environment variables are added again after it so they still win over files.
        /// </summary>
        public static WebApplicationBuilder AddStageConfig(this WebApplicationBuilder builder)
        {
            var stage = builder.Configuration["Stage"]?.ToLower();
            if (string.IsNullOrEmpty(stage))
                throw new InvalidOperationException("The 'Stage' key is missing or empty in appsettings.json.");

            builder.Configuration.AddJsonFile($"custom-setting-{stage}.json", optional: false, reloadOnChange: true);
            builder.Configuration.AddEnvironmentVariables();
            return builder;
        }
    }
}
