using System.Configuration;

namespace SOLDENIX.ActiveReports.Internal
{
    /// <summary>
    /// Handles xml data in "appSettings" section of configuration file.
    /// </summary>
    sealed class AppSettingsSectionHandler : NameValueSectionHandler
    {
    }
}
