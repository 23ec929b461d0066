/*
 * Reuses the standard NameValueSectionHandler unchanged to read key/value add entries.
 */
namespace GrapeCity.ActiveReports.Configuration
{
	internal sealed class AppSettingsConfigurationHandler : System.Configuration.NameValueSectionHandler
	{
		
	}
}
