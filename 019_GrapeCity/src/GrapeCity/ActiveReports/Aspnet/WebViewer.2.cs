/*
 * Construction of a WebViewer requires a valid license from the provider named in its attribute.
 */
using System.ComponentModel;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Aspnet
{
    [LicenseProvider(typeof(ActiveReportsWebViewerLicenseProvider))]
    public class WebViewer
    {
        public WebViewer()
        {
            // Validate throws a LicenseException when no valid license is granted, so construction
            // fails.
            LicenseManager.Validate(typeof(WebViewer));
        }
    }
}
