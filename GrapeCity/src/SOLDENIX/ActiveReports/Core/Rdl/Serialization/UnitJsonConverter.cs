/*
 * Converts Visibility through the design-time Visibility class. Read turns Hidden's string form
 * into an expression and copies ToggleItem. Write emits Hidden as a boolean when its text parses
 * as one, omits it when it is false or absent, and always writes ToggleItem, as JSON null when
 * that is null.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization {
  internal class UnitJsonConverter : JsonConverter<Visibility> {
    public override Visibility Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) {
      var value = JsonSerializer.Deserialize<GrapeCity.ActiveReports.Rdl.Json.Design.Visibility>(ref reader, options);
      if (value.Hidden != null) {
        return new Visibility() {
          Hidden = (ExpressionInfo)value.Hidden.ToString(),
          ToggleItem = value.ToggleItem
        };
      }

      return new Visibility() {
        ToggleItem = value.ToggleItem
      };
    }

    public override void Write(Utf8JsonWriter writer, Visibility value, JsonSerializerOptions options) {
      var hidden = GetHidden(value.Hidden);
      writer.WriteStartObject();
      if (hidden != null) {
        // A false Hidden is omitted, so reading the output back gives a Visibility with no Hidden
        // expression.
        if (hidden is bool b && !b) {
        }
        else
        if (hidden is bool bBool) {
          writer.WritePropertyName("Hidden");
          writer.WriteBooleanValue(bBool);
        }
        else {
          writer.WritePropertyName("Hidden");
          writer.WriteStringValue(hidden.ToString());
        }
      }

      writer.WritePropertyName("ToggleItem");
      writer.WriteStringValue(value.ToggleItem);
      writer.WriteEndObject();
    }

    private static object GetHidden(ExpressionInfo hidden) {
      if (hidden == null) {
        return null;
      }

      // bool.TryParse ignores case and surrounding whitespace, so " True " becomes true, while
      // "=Fields!Flag.Value" stays an expression and is written as a string.
      if (bool.TryParse((string)hidden, out var boolValue)) {
        return boolValue;
      }

      return hidden;
    }
  }
}
