using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Blazor.Designer.I
{
  /// <summary>
  /// Writes a SupportedDocumentType as its name (cpl, msl, dashboard, fpl, rpx: the names the designer script takes) and
  /// reads a name in any case (written from the enum's attribute that names it).
  /// </summary>
  internal class SupportedDocumentTypeConverter : JsonConverter<SupportedDocumentType>
  {
    public override SupportedDocumentType Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
      => Enum.Parse<SupportedDocumentType>(reader.GetString()!, true);

    public override void Write(Utf8JsonWriter writer, SupportedDocumentType value, JsonSerializerOptions options)
      => writer.WriteStringValue(value.ToString());
  }
}
