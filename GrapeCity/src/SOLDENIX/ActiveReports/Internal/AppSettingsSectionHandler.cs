using System.Configuration;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Handles xml data in "appSettings" section of configuration file.
    /// </summary>
    sealed class AppSettingsSectionHandler : NameValueSectionHandler
    {
    }
}
