/*
 * Serializes Style through ReflectiveJsonConverter, leaving out Type and the border width, style
 * and color properties.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization {
  internal class ThicknessJsonConverter : ReflectiveJsonConverter<Style> {
    public ThicknessJsonConverter() {
      AddIgnoredPropertyNames(new[] {
        "Type",
        "BorderWidth",
        "BorderStyle",
        "BorderColor"
      });
    }
  }
}
