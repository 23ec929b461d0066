/*
 * Maps report file extensions to report types and back. Both directions throw
 * ArgumentOutOfRangeException for anything not listed. Matching is case-sensitive, so ".RDLX"
 * fails. Both .rdl and .rdlx map to Rdlx, but Rdlx maps back only to .rdlx, so a round trip turns
 * .rdl into .rdlx.
 */
using System;

using GrapeCity.ActiveReports.Web.Viewer;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class ReportTypeExtensions
    {
        public static ReportType GetReportTypeByExtension(this string extension)
        {
            switch (extension)
            {
                case ".rdl":
                case ".rdlx":
                    return ReportType.Rdlx;
                case ".rdlx-master":
                    return ReportType.RdlxMaster;
                case ".rpx":
                    return ReportType.Rpx;
                default:
                    throw new ArgumentOutOfRangeException(nameof(extension), extension, null);
            }
        }
        
        public static string GetReportExtension(this ReportType type) 
        {
            switch (type)
            {
                case ReportType.Rdlx:
                    return ".rdlx";
                case ReportType.RdlxMaster:
                    return ".rdlx-master";
                case ReportType.Rpx:
                    return ".rpx";
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
