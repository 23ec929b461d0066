namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    ///  Handles the legacy appSettings configuration section.
    /// </summary>
    internal sealed class AppSettingsSectionHandler : System.Configuration.NameValueSectionHandler
    {
    }
}
