using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Rdl.Json;

namespace RunTime_RDL_Report_in_Web.Reports
{
    /// <summary>
    /// Writes the page report that a <see cref="ReportDefinition"/> holds as its RDLX-JSON definition, so the
    /// controller's answer carries the report definition (MVC's serializer would walk the whole PageReport object).
    /// </summary>
    public class PageReportJsonConverter : JsonConverter<PageReport>
    {
        public override PageReport Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
            throw new NotSupportedException();

        public override void Write(Utf8JsonWriter writer, PageReport value, JsonSerializerOptions options) =>
            writer.WriteRawValue(ReportJsonSerializer.Serialize(value.Report));
    }
}
