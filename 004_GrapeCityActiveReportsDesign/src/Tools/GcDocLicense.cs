/*
 * Holds the license key string as a compile-time constant.
 */
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.Tools
{
    internal static class GcDocLicense
    {
        internal const string LicenseKey = "YOUR-LICENSE-KEY";
    }
}
