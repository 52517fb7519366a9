/*
 * Feeds the issue-area settings into the base configuration service by naming its base and working
 * XML files and a default configuration. The default enables automatic IP discovery with empty
 * manual and automatic lists. With those lists non-null, GetParsedIps on the default config
 * returns an empty list instead of hitting a null.
 */
using LazyCache;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Serilog;
using System.Collections.Generic;

namespace Plugin.App.Services.Configs
{
    /// <inheritdoc />
    public sealed class IssueAreaConfigurationService : BaseConfigurationService<IssueAreaConfig>
    {
        /// <inheritdoc />
        public IssueAreaConfigurationService(IPluginIntegrationService integrationService, IAppCache appCache, ILogger logger) : base(integrationService, appCache, logger)
        {
        }
        /// <inheritdoc />
        protected override string BaseConfigFileName => "base.issue_area_config.xml";
        /// <inheritdoc />
        protected override string ConfigFileName => "issue_area_config.xml";
        /// <inheritdoc />
        protected override IssueAreaConfig? GetDefaultConfig()
        {
            return new IssueAreaConfig
            {
                AutoIpsEnabled = true,
                ManualIps = new List<string>(),
                AutoIps = new List<string>()
            };
        }
    }
}
