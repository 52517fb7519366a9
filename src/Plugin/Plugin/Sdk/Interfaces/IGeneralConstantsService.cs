/*
 * Read-only plug-in constants for licensing, release identification, and error and log reporting,
 * exposed as getters only.
 */
namespace Plugin.Sdk.Interfaces
{
	/// <summary>
	/// Общие константы плагина
	/// </summary>
	public interface IGeneralConstantsService
	{
		int PluginLicenseModuleId { get; }
		string IikoUserPin { get; }
		string ReleaseVersion { get; }
		string SentryDsn { get; }
		string ElkUrl { get; }
		string ProjectName { get; }
		string ReleaseType { get; }
	}
}
