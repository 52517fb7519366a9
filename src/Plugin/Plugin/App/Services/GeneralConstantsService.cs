/*
 * Supplies fixed plugin constants through IGeneralConstantsService: the license module id, a user
 * PIN, the release version and type, the project name, and the addresses used for error reporting
 * and log shipping.
 */
using Plugin.Sdk.Interfaces;

namespace Plugin.App.Services
{
    public sealed class GeneralConstantsService : IGeneralConstantsService
    {
        /// <summary>
        /// The interface property returns the public constant, so the same value is available both
        /// through the interface and as a compile-time constant.
        /// </summary>
        public int PluginLicenseModuleId => PluginLicense;

        /// <summary>
        /// Лицензия плагина
        /// </summary>
        public const int PluginLicense = 21016318;

        public string IikoUserPin => "USER_PIN_PLACEHOLDER";

        /// <summary>
        /// ReleaseVersion returns this constant, so changing it changes the release every consumer
        /// reports.
        /// </summary>
        public const string Version = "0.4.1";

        public string ReleaseVersion => Version;
        public string SentryDsn => "https://SENTRY_KEY_PLACEHOLDER@sentry.vendor.example/95";
        public string ElkUrl => "https://crm4rest.elk.vendor.example";
        public string ProjectName => "iiko-issue-area";
        public string ReleaseType => "dev";
    }
}
