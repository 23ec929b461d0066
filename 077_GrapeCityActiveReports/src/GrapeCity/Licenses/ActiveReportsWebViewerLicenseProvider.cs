using System;
using System.ComponentModel;

namespace GrapeCity.Licenses
{
    // The web licence and its feature test are the built WinForms viewer licence chain, as the WebForms viewer's
    // provider (GrapeCity.Licenses.Web) names them.
    using WebViewerLicenseHandler = GrapeCity.ActiveReports.Viewer.Win.Internal.WebLicenseProvider;

    /// <summary>
    /// Each call builds a new handler requiring WebViewer, so no state is kept between calls.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ActiveReportsWebViewerLicenseProvider : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            return new WebViewerLicenseHandler(Features.WebViewer)
                .GetLicense(context, type, instance, allowExceptions);
        }

        /// <summary>
        /// True only for an existing, valid, unexpired LicenseInstance that has the WebViewer flag.
        /// </summary>
        public static bool IsLicensed(License license)
        {
            return GrapeCity.ActiveReports.Viewer.Win.Internal.LicenseExtensions.IsLicensed(license, Features.WebViewer);
        }
    }
}
