/*
 * Reads and writes report Length values in JSON. Read takes either a string parsed by
 * Length.TryParse or an object with "_value" and "_unit" members, and returns Length.Empty for
 * anything it cannot use. Write always emits the invariant-culture string form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization {
  internal class ColorJsonConverter : JsonConverter<Length> {
    /// <summary>
    /// Unit names accepted in the object form are matched ignoring case, so "CM" and "cm" both give
    /// centimeters.
    /// </summary>
    public static readonly IDictionary<string, Length.Unit> Units = new Dictionary<string, Length.Unit>(StringComparer.OrdinalIgnoreCase) {
      {"in", Length.Unit.Inches },
      {"cm", Length.Unit.Centimeters },
      {"mm", Length.Unit.Millimeters },
      {"pt", Length.Unit.Points },
      {"pc", Length.Unit.Picas },
    };

    public override Length Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) {
      var value = 0.0;
      var unit = string.Empty;

      if (reader.TokenType == JsonTokenType.String) {
        return Length.TryParse(reader.GetString(), out var length) ? length : Length.Empty;
      }

      if (reader.TokenType == JsonTokenType.StartObject) {
        while (reader.Read()) {
          if (reader.TokenType == JsonTokenType.EndObject) {
            break;
          }

          if (reader.TokenType == JsonTokenType.PropertyName) {
            var propertyName = reader.GetString();
            // Moves onto the property's value; values under any other property name are not
            // stored.
            reader.Read();
            switch (propertyName) {
              case "_value":
                value = reader.GetDouble();
                break;
              case "_unit":
                unit = reader.GetString();
                break;
            }
          }
        }

        // A missing "_unit" leaves the empty string, which matches no key. Example: {"_value":
        // 2.5, "_unit": "mm"} gives new Length(2.5, Millimeters).
        if (!Units.TryGetValue(unit, out var lengthUnit)) {
          return Length.Empty;
        }

        return new Length(value, lengthUnit);
      }

      return Length.Empty;
    }

    public override void Write(Utf8JsonWriter writer, Length value, JsonSerializerOptions options) {
      // A value equal to the Length cast from a null string is written as Length.Zero's text
      // rather than its own.
      if (value == (Length)(string)null) {
        var lengthString = Length.Zero.ToString(CultureInfo.InvariantCulture);
        writer.WriteStringValue(lengthString);
      }
      else {
        var lengthString = value.ToString(CultureInfo.InvariantCulture);
        writer.WriteStringValue(lengthString);
      }
    }
  }
}
