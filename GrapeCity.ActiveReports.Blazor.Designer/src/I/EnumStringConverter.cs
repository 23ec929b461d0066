using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Blazor.Designer.I
{
  /// <summary>
  /// Writes an enum value as its lower-case name (Units.In as "in", as the designer script names its units) and reads a
  /// name in any case (written from the Units attribute that names it).
  /// </summary>
  internal class EnumStringConverter<T> : JsonConverter<T> where T : struct, Enum
  {
    public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
      => Enum.Parse<T>(reader.GetString()!, true);

    public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
      => writer.WriteStringValue(value.ToString().ToLowerInvariant());
  }
}
