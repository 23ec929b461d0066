using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.Licenses
{
    /// <summary>
    /// Each call builds a new handler requiring WebViewer, so no state is kept between calls.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ActiveReportsWebViewerLicenseProvider : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            return new WebViewerLicenseHandler(Features3.WebViewer)
                .GetLicense(context, type, instance, allowExceptions);
        }

        /// <summary>
        /// True only for an existing, valid, unexpired LicenseInstance that has the WebViewer flag.
        /// </summary>
        public static bool IsLicensed(License license)
        {
            return license.IsLicensed(Features3.WebViewer);
        }
    }
}
