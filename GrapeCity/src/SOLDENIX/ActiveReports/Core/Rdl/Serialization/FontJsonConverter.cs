/*
 * Converts ReportParameter to and from JSON through the design-time ReportParameter class, with
 * ReportParameterConverter mapping between the two models in each direction.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization {
  internal class FontJsonConverter : JsonConverter<ReportParameter> {
    public override ReportParameter Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) {
      var definitionReport = JsonSerializer.Deserialize<GrapeCity.ActiveReports.Rdl.Json.Design.ReportParameter>(ref reader, options);
      return ReportParameterConverter.ConvertReportParameter(definitionReport);
    }

    public override void Write(Utf8JsonWriter writer, ReportParameter value, JsonSerializerOptions options) {
      var definitionReport = ReportParameterConverter.ConvertReportParameter(value);
      // Serializing with the runtime type writes the properties of whatever subclass the converter
      // returned, not only those of the declared type.
      var reportType = definitionReport.GetType();
      JsonSerializer.Serialize(writer, definitionReport, reportType, options);
    }
  }
}
