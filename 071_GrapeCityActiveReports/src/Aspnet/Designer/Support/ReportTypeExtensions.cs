using GrapeCity.ActiveReports.Web.Viewer;
using System;

namespace GrapeCity.ActiveReports.Aspnet.Designer.Support
{
    /// <summary>
    /// Provides extension methods for Report Type and Extension.
    /// </summary>
    static class ReportTypeExtensions
    {
        /// <summary>
        /// Gets report type based on specified report file extension.
        /// </summary>
        /// <param name="extension">Extension of the report file.</param>
        /// <returns>A <see cref="ReportType"/> value based on <paramref name="extension"/>.</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="extension"/> value does not supported by method.
        /// </exception>
        public static ReportType GetReportTypeByExtension(this string extension)
        {
            // Matching is exact and case-sensitive, and the leading dot is required. ".RDLX" or
            // "rdlx" throws. Both ".rdl" and ".rdlx" give Rdl.
            switch (extension)
            {
                case ".rdl":
                case ".rdlx":
                    return ReportType.Rdl;

                case ".rdlx-master":
                    return ReportType.Master;

                case ".rpx":
                    return ReportType.Section;

                default:
                    throw new ArgumentOutOfRangeException(nameof(extension), extension, null);
            }
        }

        /// <summary>
        /// Gets report file extension based on specified type.
        /// </summary>
        /// <param name="type"><see cref="ReportType"/> value for operating.</param>
        /// <returns>A report file extension based on <paramref name="type"/></returns>
        public static string GetReportExtension(this ReportType type)
        {
            // Because ".rdl" and ".rdlx" both map to Rdl, this does not round-trip. Rdl always
            // returns ".rdlx".
            switch (type)
            {
                case ReportType.Rdl:
                    return ".rdlx";

                case ReportType.Master:
                    return ".rdlx-master";

                case ReportType.Section:
                    return ".rpx";

                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
