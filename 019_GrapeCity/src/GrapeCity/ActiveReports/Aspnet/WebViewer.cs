using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Aspnet
{
    /// <summary>
    /// Represents ASP.NET 4 Report viewer
    /// </summary>
    [LicenseProvider(typeof(ActiveReportsWebViewerLicenseProvider))]
    public class WebViewer
    {
        /// <summary>
        /// Initializes new instance of ASP.NET 4 Report viewer
        /// </summary>
        public WebViewer()
        {
            // Throws a LicenseException when no valid licence is granted, so no unlicensed viewer
            // is ever constructed.
            LicenseManager.Validate(typeof(WebViewer));
        }
    }
}
