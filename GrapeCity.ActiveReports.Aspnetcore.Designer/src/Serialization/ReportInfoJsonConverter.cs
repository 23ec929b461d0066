/*
 * Turns a ReportInfo into a small JSON object with its id, name and a short report type code. Only
 * writing is done here: Write emits the three fields in a fixed order, and GetReportType works out
 * the code from the report type and, for RDL reports, the subtype.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.Web.Designer;
using GrapeCity.ActiveReports.Web.Viewer;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal class ReportInfoJsonConverter : JsonConverter<ReportInfo>
    {
        /// <summary>
        /// Uses IsAssignableFrom, so classes derived from ReportInfo are also written by this
        /// converter.
        /// </summary>
        public override bool CanConvert(Type typeToConvert)
        {
            return typeof(ReportInfo).IsAssignableFrom(typeToConvert);
        }

        public override ReportInfo Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            throw new NotImplementedException();
        }

        public override void Write(Utf8JsonWriter writer, ReportInfo value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();
            writer.WriteString("Id", value.Id);
            writer.WriteString("Name", value.Name);
            writer.WriteString("Type", GetReportType(value));
            writer.WriteEndObject();
        }

        /// <summary>
        /// RPX and master types are checked first, so the subtype only matters for other reports.
        /// For example, Rpx gives "RPX" whatever RdlSubtype is, FixedPage gives "FPL", and an
        /// unlisted subtype falls back to "MSL".
        /// </summary>
        private string GetReportType(ReportInfo reportInfo)
        {
            var reportType = reportInfo.ReportType;
            if (reportType == ReportType.Rpx || reportType == ReportType.VbRpx)
                return "RPX";
            if (reportType == ReportType.MslMaster || reportType == ReportType.CppMaster)
                return "MSL_MASTER";
            switch (reportInfo.RdlSubtype)
            {
                case RdlSubtype.MultiSection:
                    return "MSL";
                case RdlSubtype.ContinuousPage:
                    return "CPL";
                case RdlSubtype.FixedPage:
                    return "FPL";
                case RdlSubtype.Dashboard:
                    return "DBL";
                default:
                    return "MSL";
            }
        }
    }
}
