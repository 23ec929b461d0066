/*
 * Moves JSON between System.Text.Json and the Value2 variant tree that Coder2 instances decode and
 * encode. Read turns a JsonElement object into a PropertyBag2 of named PropertyItems, recursing
 * into objects and arrays, and hands that bag to the coder. The Write overloads walk a Value2 tree
 * back into a Utf8JsonWriter, and one of them collects the output as indented UTF-8 text.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization {
  internal static class JsonValueIO {
    /// <summary>
    /// The element must be a JSON object, because EnumerateObject throws for any other kind; the
    /// read-only list keeps the properties in their JSON order.
    /// </summary>
    private static Value2 ParseElement(JsonElement json) {
      return new PropertyBag2(json.EnumerateObject().Select(item => {
        var name = item.Name;
        Value2 value;
        switch (item.Value.ValueKind) {
          case JsonValueKind.String:
            value = new JsonVariantString(item.Value.GetString());
            break;
          case JsonValueKind.Number:
            // Numbers are read as float, so a value such as 0.1, or a large integer such as
            // 16777217, loses precision.
            value = new JsonVariantNumber(item.Value.GetSingle());
            break;
          case JsonValueKind.Object:
            value = ParseElement(item.Value);
            break;
          case JsonValueKind.False:
            value = ValueFactory.False;
            break;
          case JsonValueKind.True:
            value = ValueFactory.True;
            break;
          case JsonValueKind.Undefined:
            value = ValueFactory.Undefined;
            break;
          case JsonValueKind.Null:
            value = ValueFactory.Null;
            break;
          case JsonValueKind.Array:
            // Each array item also goes through ParseElement, so each item must itself be an
            // object; an array of strings or numbers throws.
            value = new JsonVariantArray(item.Value.EnumerateArray().Select(ParseElement).ToArray());
            break;
          default:
            throw new ArgumentException("Unknown json value kind: " + item.Value.ValueKind);
        }

        return new PropertyItem(name, value);
      }).ToList().AsReadOnly());
    }

    public static T Read<T>(this JsonElement jsonDocElt, Coder2<T> coder) {
      var variant = ParseElement(jsonDocElt);
      return coder.Decode(variant);
    }

    /// <summary>
    /// The using disposes the writer, which flushes its buffered output into the stream before
    /// ToArray reads it.
    /// </summary>
    public static string Write(this Value2 variant) {
      var stream = new MemoryStream();
      using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true })) {
        variant.Write(writer);
      }

      return Encoding.UTF8.GetString(stream.ToArray());
    }

    public static void Write(this Value2 variant, Utf8JsonWriter writer) {
      if (variant is PropertyBag2 objVal) {
        writer.WriteStartObject();
        // Properties holding NullValue (Undefined) are left out. A JSON null is written only when
        // it is a JsonVariantNull.
        foreach (var property in objVal.Properties.Where(item => !(item.Value is NullValue))) {
          writer.WritePropertyName(property.Name);
          try {
            property.Value.Write(writer);
          }
          catch (Exception ex) {
            // Wrapping at each level lets a nested failure carry a chain of property names through
            // its inner exceptions.
            throw new Exception($"Cannot write the '{property.Name}' property.", ex);
          }
        }

        writer.WriteEndObject();
        return;
      }

      if (variant is JsonVariantString strVal) {
        writer.WriteStringValue(strVal.Value);
        return;
      }

      if (variant is JsonVariantNumber numVal) {
        writer.WriteNumberValue(numVal.Value);
        return;
      }

      if (variant is JsonVariantTrue) {
        writer.WriteBooleanValue(true);
        return;
      }

      if (variant is JsonVariantFalse) {
        writer.WriteBooleanValue(false);
        return;
      }

      if (variant is JsonVariantNull) {
        writer.WriteNullValue();
        return;
      }

      if (variant is JsonVariantArray arrVal) {
        writer.WriteStartArray();
        foreach (var item in arrVal.Items) {
          item.Write(writer);
        }

        writer.WriteEndArray();
      }
    }
  }
}
