/*
 * Converts a whole Report to and from JSON through the design-time Report class, with
 * ReportConverter2 mapping in each direction.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization {
  internal class ReportElementJsonConverter : JsonConverter<Report> {
    public override Report Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) {
      var definitionReport = JsonSerializer.Deserialize<GrapeCity.ActiveReports.Rdl.Json.Design.Report>(ref reader, options);
      return ReportConverter2.ConvertReport(definitionReport);
    }

    public override void Write(Utf8JsonWriter writer, Report value, JsonSerializerOptions options) {
      var definitionReport = ReportConverter2.ConvertReport(value);
      // The runtime type is passed so that the properties of the converted report's subclass are
      // serialized too.
      var reportType = definitionReport.GetType();
      JsonSerializer.Serialize(writer, definitionReport, reportType, options);
    }
  }
}
