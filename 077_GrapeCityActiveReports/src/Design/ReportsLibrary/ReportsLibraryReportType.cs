using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Design.ReportsLibrary
{
    /// <summary>
    /// Specifies the type of a report in the library.
    /// </summary>
    internal enum ReportsLibraryReportType
    {
#pragma warning disable 618
        /// <summary>
        /// Section.
        /// </summary>
        [System.Obsolete]
        Section,
#pragma warning restore 618

        /// <summary>
        /// Page.
        /// </summary>
        Page,
    }
}
