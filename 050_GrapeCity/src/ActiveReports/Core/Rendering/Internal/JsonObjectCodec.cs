/*
 * Converts loosely typed values, and the Variant values of the expression engine, to and from
 * JSON. A value whose type plain JSON cannot keep is wrapped in an object of the form {"type":
 * tag, "value": payload}. JsonObjectCodec.WriteObject and ReadObject are the matching pair behind
 * ObjectJsonConverter: ReadObject dispatches on the tag, handing "error" and "records" objects to
 * ReadError and ReadRecords, and WriteObject sends Record sequences to WriteRecords.
 * VariantJsonCodec writes each Variant by its VariantType in the same tagged shapes, so
 * ReadVariant can read them back through ReadObject. ExpressionInfoJsonConverter stores an
 * ExpressionInfo as its string form.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
  internal static class JsonObjectCodec {
    /// <summary>
    /// Besides primitives and enums, these are the only types the fallback branch of ReadObject
    /// will build from a type name found in the JSON; any other named type makes it throw
    /// JsonException.
    /// </summary>
    private static readonly Type[] PlainTypes = { typeof(string), typeof(object), typeof(decimal), typeof(DateTime), typeof(TimeSpan), typeof(DateTimeOffset), typeof(Guid) };

    /// <summary>
    /// Reads one JSON value starting at the reader's current token. Arrays become object[], tagged
    /// objects are decoded by their "type" property, and other tokens map to null, bool, int,
    /// double or string. For arrays and objects the reader is left on the closing token.
    /// </summary>
    public static object ReadObject(ref Utf8JsonReader reader, JsonSerializerOptions options) {
      if (reader.TokenType == JsonTokenType.StartArray) {
        // Each element is read by whatever converter the options supply for object, which is
        // ObjectJsonConverter when it is registered, so tagged elements are decoded the same way.
        return JsonSerializer.Deserialize<object[]>(ref reader, options);
      }
      object result = null;
      if (reader.TokenType == JsonTokenType.StartObject) {
        // Holds the tag seen so far. A "value" is decoded by the tag that came before it, so
        // "type" must precede "value"; every writer in this file emits it first. If "value" comes
        // first, it is read as untagged JSON.
        string type = null;
        while (reader.Read()) {
          if (reader.TokenType == JsonTokenType.EndObject) {
            break;
          }

          if (reader.TokenType == JsonTokenType.PropertyName) {
            var propertyName = reader.GetString();
            // Moves from the property name to its value token, so each case below reads with the
            // reader on the value.
            reader.Read();
            switch (propertyName) {
              case "type":
                type = reader.GetString();
                // Error and records objects carry their own properties instead of "value". The
                // helpers consume the rest of the object up to its EndObject, so the result is
                // returned directly.
                if (type == "error")
                  return ReadError(ref reader);
                if (type == "records")
                  return ReadRecords(ref reader, options);
                break;
              case "value":
                switch (type) {
                  // With no tag, the value is read recursively as plain JSON; for example
                  // {"value": 5} yields the int 5.
                  case null:
                    result = ReadObject(ref reader, options);
                    break;
                  case "double":
                    // This branch expects a string token. Writers tag a double only when it is NaN
                    // or infinite, because finite doubles are written as bare numbers.
                    string doubleValueAsString = reader.GetString();
                    result = doubleValueAsString switch {
                      "NaN" => double.NaN,
                      "Infinity" => double.PositiveInfinity,
                      "-Infinity" => double.NegativeInfinity,
                      _ => double.Parse(doubleValueAsString)
                    };
                    break;
                  case "decimal":
                    // Decimals are tagged so they come back as decimal and not as a double; for
                    // example {"type":"decimal","value":1.10} gives 1.10m.
                    result = reader.GetDecimal();
                    break;
                  case "float":
                    // Float carries two forms: non-finite values as strings and finite values as
                    // numbers. Both writers of floats emit this pair.
                    if (reader.TokenType == JsonTokenType.String) {
                      var singleValueAsString = reader.GetString();
                      result = singleValueAsString switch {
                        "NaN" => float.NaN,
                        "Infinity" => float.PositiveInfinity,
                        "-Infinity" => float.NegativeInfinity,
                        _ => float.Parse(singleValueAsString)
                      };
                    } else {
                      result = reader.GetSingle();
                    }
                    break;
                  case "timespan":
                    // The payload is a tick count, as written by WriteTimeSpan; 10000000 ticks
                    // gives one second.
                    result = new TimeSpan(reader.GetInt64());
                    break;
                  default:
                    // DateTime and DataVisualizerInfo are tagged with TypeCache names, so they are
                    // compared here against the same names the writers use.
                    if (type == TypeCache.GetTypeName(typeof(DateTime))) {
                      result = JsonSerializer.Deserialize<DateTime>(ref reader, options);
                    } else if (type == TypeCache.GetTypeName(typeof(GrapeCity.ActiveReports.Rendering.GraphicalRenderers.DataVisualizerInfo))) {
                      result = JsonSerializer.Deserialize<GrapeCity.ActiveReports.Rendering.GraphicalRenderers.DataVisualizerInfo>(ref reader, options);
                    } else {
                      // Only plain values and arrays of them are built from the type the JSON names.
                      var backcompatType = Type.GetType(type);
                      // An array type is checked by its element type. For example, the tag
                      // "System.Int32[]" checks Int32, which is primitive, so the whole array is
                      // deserialized. An unresolvable name leaves itemType null and throws.
                      var itemType = backcompatType != null && backcompatType.IsArray ? backcompatType.GetElementType() : backcompatType;
                      if (itemType == null || !(itemType.IsPrimitive || itemType.IsEnum || Array.IndexOf(PlainTypes, itemType) >= 0))
                        throw new JsonException($"Type '{type}' is not a plain value type.");
                      result = JsonSerializer.Deserialize(ref reader, backcompatType, options);
                    }
                    break;
                }

                // Leaves the outer switch. The loop then runs on to EndObject, skipping any later
                // unknown properties.
                break;
              default:
                break;
            }
          }
        }
      } else {
        // Scalar tokens carry no tag, so their CLR type is inferred from the token kind alone.
        switch (reader.TokenType) {
          case JsonTokenType.Null:
            return null;
          case JsonTokenType.True:
            return true;
          case JsonTokenType.False:
            return false;
          case JsonTokenType.Number:
            // A number that fits Int32 comes back as a boxed int; anything else, such as
            // 3000000000 or 1.5, comes back as a double.
            if (reader.TryGetInt32(out var intValue))
              return intValue;
            return reader.GetDouble();
          default:
            return reader.GetString();
        }
      }

      // Stays null when the object had no "value" property.
      return result;
    }

    /// <summary>
    /// Called after the "type":"error" property has been read. It consumes the rest of that object
    /// and builds a VariantError. A missing or unparsable errorCode leaves ErrorCode.Value, and a
    /// missing message or method stays null.
    /// </summary>
    private static object ReadError(ref Utf8JsonReader reader) {
      string message = null;
      string method = null;
      var errorCode = GrapeCity.Enterprise.Data.Expressions.Evaluation.ErrorCode.Value;
      while (reader.Read()) {
        if (reader.TokenType == JsonTokenType.EndObject) {
          break;
        }

        if (reader.TokenType == JsonTokenType.PropertyName) {
          var propertyName = reader.GetString();
          reader.Read();
          switch (propertyName) {
            case "message":
              message = reader.GetString();
              break;
            case "errorCode":
              // The writers emit ErrorCode.ToString(), so the enum name parses back to the same
              // member.
              if (Enum.TryParse<GrapeCity.Enterprise.Data.Expressions.Evaluation.ErrorCode>(reader.GetString(), out var parsedCode)) {
                errorCode = parsedCode;
              }
              break;
            case "method":
              method = reader.GetString();
              break;
            default:
              break;
          }
        }
      }

      return new GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantError(message, errorCode) { Method = method };
    }

    /// <summary>
    /// Rebuilds a list of Record from the shape WriteRecords emits: a "fieldNames" array, then a
    /// "data" array of [index, [values...]] pairs. An object with no "data" yields an empty list.
    /// </summary>
    private static object ReadRecords(ref Utf8JsonReader reader, JsonSerializerOptions options) {
      string[] columnNames = null;
      var result = new System.Collections.Generic.List<GrapeCity.Enterprise.Data.DataEngine.Record>();
      while (reader.Read()) {
        if (reader.TokenType == JsonTokenType.EndObject) {
          break;
        }

        if (reader.TokenType == JsonTokenType.PropertyName) {
          var propertyName = reader.GetString();
          reader.Read();
          switch (propertyName) {
            case "fieldNames":
              // Must come before "data", because the name map is built from it when "data" is
              // reached.
              columnNames = JsonSerializer.Deserialize<string[]>(ref reader, options);
              break;
            case "data":
              if (columnNames is null) {
                throw new JsonException("fieldNames must appear before data in records object");
              }
              // A single name-to-position map is shared by every record. Lookups ignore case, so
              // with duplicate names differing only in case the later position wins; ["Id","id"]
              // maps both spellings to 1.
              var aliasToIndex = new System.Collections.Generic.Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);
              for (int i = 0; i < columnNames.Length; i++) {
                aliasToIndex[columnNames[i]] = i;
              }

              if (reader.TokenType != JsonTokenType.StartArray) {
                throw new JsonException("Expected array for records data");
              }
              // Each record has the form [index, [v1, v2, ...]]; for example [3, [1, "a"]] becomes
              // a Record with index 3 and the values 1 and "a".
              while (reader.Read() && reader.TokenType != JsonTokenType.EndArray) {
                if (reader.TokenType != JsonTokenType.StartArray) {
                  throw new JsonException("Expected array for record");
                }
                reader.Read();
                // GetInt32 throws if the first element of the record is not a number that fits
                // Int32.
                var index = reader.GetInt32();
                reader.Read();
                if (reader.TokenType != JsonTokenType.StartArray) {
                  throw new JsonException("Expected array for record values");
                }
                var values = new System.Collections.Generic.List<GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant>();
                while (reader.Read() && reader.TokenType != JsonTokenType.EndArray) {
                  // Each field goes through ReadObject, so tagged decimals, dates or errors come
                  // back typed before Variant.FromObject wraps them.
                  var value = ReadObject(ref reader, options);
                  values.Add(GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(value));
                }
                // Steps from the values array's EndArray to the record's own EndArray, so the next
                // Read lands on the next record or on the closing bracket of "data".
                reader.Read();
                result.Add(new GrapeCity.Enterprise.Data.DataEngine.Record(index, aliasToIndex, values));
              }

              break;
            default:
              break;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Writes a value in the form ReadObject decodes. The switch takes the first matching case, so
    /// the order matters: for example, a Record sequence is caught before the default branch would
    /// wrap it by type name.
    /// </summary>
    public static void WriteObject(Utf8JsonWriter writer, object value, JsonSerializerOptions options) {
      if (value is null) {
        writer.WriteNullValue();
        return;
      }
      switch (value) {
        case double doubleValue:
          // JSON has no literal for NaN or infinity, so these are written as tagged strings.
          if (double.IsNaN(doubleValue) || double.IsInfinity(doubleValue)) {
            writer.WriteStartObject();
            writer.WriteString("type", "double");
            writer.WriteString("value", double.IsNaN(doubleValue) ? "NaN" : double.IsPositiveInfinity(doubleValue) ? "Infinity" : "-Infinity");
            writer.WriteEndObject();
          } else {
            // A finite double is written bare and reads back as int when the number fits Int32,
            // otherwise as double.
            JsonSerializer.Serialize(writer, value, value.GetType(), options);
          }
          break;
        // Tagged so the value reads back as decimal and not as double.
        case decimal _:
          writer.WriteStartObject();
          writer.WriteString("type", "decimal");
          writer.WritePropertyName("value");
          JsonSerializer.Serialize(writer, value, value.GetType(), options);
          writer.WriteEndObject();
          break;
        case float floatValue:
          if (float.IsNaN(floatValue) || float.IsInfinity(floatValue)) {
            writer.WriteStartObject();
            writer.WriteString("type", "float");
            writer.WriteString("value", float.IsNaN(floatValue) ? "NaN" : float.IsPositiveInfinity(floatValue) ? "Infinity" : "-Infinity");
            writer.WriteEndObject();
          } else {
            // Unlike double, a finite float is also tagged, so it reads back as float and not as
            // int or double.
            writer.WriteStartObject();
            writer.WriteString("type", "float");
            writer.WritePropertyName("value");
            JsonSerializer.Serialize(writer, value, value.GetType(), options);
            writer.WriteEndObject();
          }
          break;
        case DateTime _:
          writer.WriteStartObject();
          // Uses the TypeCache name that ReadObject compares against in its default branch.
          writer.WriteString("type", TypeCache.GetTypeName(value.GetType()));
          writer.WritePropertyName("value");
          JsonSerializer.Serialize(writer, value, value.GetType(), options);
          writer.WriteEndObject();
          break;
        case GrapeCity.ActiveReports.Rendering.GraphicalRenderers.DataVisualizerInfo _:
          writer.WriteStartObject();
          writer.WriteString("type", TypeCache.GetTypeName(value.GetType()));
          writer.WritePropertyName("value");
          JsonSerializer.Serialize(writer, value, typeof(GrapeCity.ActiveReports.Rendering.GraphicalRenderers.DataVisualizerInfo), options);
          writer.WriteEndObject();
          break;
        // Record sequences are written in the compact records form, which ReadObject turns back
        // into a List of Record.
        case System.Collections.Generic.IEnumerable<GrapeCity.Enterprise.Data.DataEngine.Record> records:
          WriteRecords(writer, records, options);
          break;
        // Dynamic objects are written as null and therefore read back as null.
        case GrapeCity.Enterprise.Data.Expressions.Evaluation.IDynamicObject _:
          writer.WriteNullValue();
          break;
        case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantError errorValue:
          writer.WriteStartObject();
          writer.WriteString("type", "error");
          writer.WriteString("errorCode", errorValue.ErrorCode.ToString());
          writer.WriteString("message", errorValue.Message);
          // Method is written only when present; ReadError leaves it null otherwise.
          if (errorValue.Method != null) {
            writer.WriteString("method", errorValue.Method);
          }
          writer.WriteEndObject();
          break;
        default:
          // Primitives and strings are written bare and lose their exact type: a long 5 reads back
          // as the int 5, and a char, serialized as a string, reads back as a string.
          if (value.GetType().IsPrimitive || value.GetType() == typeof(string)) {
            JsonSerializer.Serialize(writer, value, value.GetType(), options);
          } else {
            writer.WriteStartObject();
            // Any other type is tagged with its assembly-qualified name. ReadObject resolves that
            // name and rebuilds the value only for primitives, enums, PlainTypes and arrays of
            // them.
            writer.WriteString("type", value.GetType().AssemblyQualifiedName);
            writer.WritePropertyName("value");
            JsonSerializer.Serialize(writer, value, value.GetType(), options);
            writer.WriteEndObject();
          }
          break;
      }
    }

    /// <summary>
    /// Column names are taken from the first record and written once; every record's values are
    /// then written by position only. ReadRecords matches positions to fieldNames, so each record
    /// is expected to enumerate its fields in the first record's order.
    /// </summary>
    private static void WriteRecords(Utf8JsonWriter writer, System.Collections.Generic.IEnumerable<GrapeCity.Enterprise.Data.DataEngine.Record> records, JsonSerializerOptions options) {
      writer.WriteStartObject();
      writer.WriteString("type", "records");
      var any = records.FirstOrDefault();
      // An empty sequence still writes both arrays, because ReadRecords requires fieldNames before
      // data; it reads back as an empty list.
      if (any == null) {
        writer.WriteStartArray("fieldNames");
        writer.WriteEndArray();
        writer.WriteStartArray("data");
        writer.WriteEndArray();
        writer.WriteEndObject();
        return;
      }
      var columnNames = any.Select(x => x.Key).ToList();
      writer.WriteStartArray("fieldNames");
      foreach (var columnName in columnNames) {
        writer.WriteStringValue(columnName);
      }
      writer.WriteEndArray();
      writer.WriteStartArray("data");
      foreach (var record in records) {
        writer.WriteStartArray();
        // Each record is written as [index, [values...]], the pair ReadRecords reads.
        writer.WriteNumberValue(record.Index);
        writer.WriteStartArray();
        foreach (var fieldValue in record) {
          // Field values go through WriteVariant, so they use the same tagged shapes that
          // ReadObject decodes.
          VariantJsonCodec.WriteVariant(writer, fieldValue.Value, options);
        }
        writer.WriteEndArray();
        writer.WriteEndArray();
      }
      writer.WriteEndArray();
      writer.WriteEndObject();
    }
  }

  /// <summary>
  /// Writes/reads variants.
  /// </summary>
  internal static class VariantJsonCodec {
    /// <summary>
    /// Writes a Variant according to its VariantType, using the unchecked accessor that matches the
    /// type. Scalars become bare JSON or tagged objects; reference-like kinds are converted to
    /// objects first.
    /// </summary>
    public static void WriteVariant(Utf8JsonWriter writer, GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant variant, JsonSerializerOptions options) {
      switch (variant.Type) {
        case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Null:
          writer.WriteNullValue();
          break;
        case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Boolean:
          // Booleans live in the 64-bit payload, and any nonzero value is written as true.
          writer.WriteBooleanValue(variant.GetInt64Unchecked() != 0);
          break;
        case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int32:
          writer.WriteNumberValue(variant.GetInt32Unchecked());
          break;
        case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Int64:
          writer.WriteNumberValue(variant.GetInt64Unchecked());
          break;
        case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.UInt64:
          // Written bare, so it reads back as int when it fits, otherwise as double.
          writer.WriteNumberValue(variant.GetUInt64Unchecked());
          break;
        case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Float:
          WriteFloat(writer, variant.GetFloatUnchecked());
          break;
        case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Double:
          WriteDouble(writer, variant.GetDoubleUnchecked());
          break;
        case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Decimal:
          WriteDecimal(writer, variant.GetDecimalUnchecked());
          break;
        case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.DateTime:
          // DateTime and TimeSpan are rebuilt from the tick count held in the Int64 payload.
          WriteDateTime(writer, new DateTime(variant.GetInt64Unchecked()), options);
          break;
        case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.TimeSpan:
          WriteTimeSpan(writer, new TimeSpan(variant.GetInt64Unchecked()));
          break;
        case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.String:
          writer.WriteStringValue(variant.GetStringUnchecked());
          break;
        case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Error:
          WriteErrorVariant(writer, variant.ErrorValue);
          break;
        case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.ObjectReference:
        case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Array:
        case GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantType.Image:
          WriteObject(writer, variant.ToObject(), options);
          break;
        default:
          // Any VariantType not listed above is written as null.
          writer.WriteNullValue();
          break;
      }
    }
    /// <summary>
    /// The resulting Variant's type follows what ReadObject returns; an Int64 variant holding 5,
    /// written bare, comes back as an Int32 variant.
    /// </summary>
    public static GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant ReadVariant(ref Utf8JsonReader reader, JsonSerializerOptions options) =>
      GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant.FromObject(JsonObjectCodec.ReadObject(ref reader, options));
    private static void WriteFloat(Utf8JsonWriter writer, float value) {
      if (float.IsNaN(value) || float.IsInfinity(value)) {
        writer.WriteStartObject();
        writer.WriteString("type", "float");
        writer.WriteString("value", float.IsNaN(value) ? "NaN" : float.IsPositiveInfinity(value) ? "Infinity" : "-Infinity");
        writer.WriteEndObject();
      } else {
        writer.WriteStartObject();
        writer.WriteString("type", "float");
        // Produces the same shape as the float branch of JsonObjectCodec.WriteObject, but writes
        // the number directly.
        writer.WriteNumber("value", value);
        writer.WriteEndObject();
      }
    }
    private static void WriteDouble(Utf8JsonWriter writer, double value) {
      if (double.IsNaN(value) || double.IsInfinity(value)) {
        writer.WriteStartObject();
        writer.WriteString("type", "double");
        writer.WriteString("value", double.IsNaN(value) ? "NaN" : double.IsPositiveInfinity(value) ? "Infinity" : "-Infinity");
        writer.WriteEndObject();
      } else
        writer.WriteNumberValue(value);
    }
    private static void WriteDecimal(Utf8JsonWriter writer, decimal value) {
      writer.WriteStartObject();
      writer.WriteString("type", "decimal");
      writer.WriteNumber("value", value);
      writer.WriteEndObject();
    }
    private static void WriteDateTime(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options) {
      writer.WriteStartObject();
      // The tag matches the name ReadObject compares against, so the value reads back as DateTime.
      writer.WriteString("type", TypeCache.GetTypeName(typeof(DateTime)));
      writer.WritePropertyName("value");
      JsonSerializer.Serialize(writer, value, options);
      writer.WriteEndObject();
    }
    private static void WriteTimeSpan(Utf8JsonWriter writer, TimeSpan value) {
      writer.WriteStartObject();
      writer.WriteString("type", "timespan");
      // Ticks keep the full precision; ReadObject rebuilds the TimeSpan with new TimeSpan(ticks).
      writer.WriteNumber("value", value.Ticks);
      writer.WriteEndObject();
    }
    private static void WriteErrorVariant(Utf8JsonWriter writer, GrapeCity.Enterprise.Data.Expressions.Evaluation.VariantError errorValue) {
      writer.WriteStartObject();
      writer.WriteString("type", "error");
      writer.WriteString("errorCode", errorValue.ErrorCode.ToString());
      writer.WriteString("message", errorValue.Message);
      if (errorValue.Method != null) {
        writer.WriteString("method", errorValue.Method);
      }

      writer.WriteEndObject();
    }
    /// <summary>
    /// Handles values from Variant.ToObject. Unlike JsonObjectCodec.WriteObject, its default branch
    /// wraps every value, even primitives and strings, with its assembly-qualified name. For
    /// example, an int[] becomes a tagged object that ReadObject accepts, since Int32 is primitive.
    /// </summary>
    private static void WriteObject(Utf8JsonWriter writer, object value, JsonSerializerOptions options) {
      if (value is null) {
        writer.WriteNullValue();
        return;
      }
      switch (value) {
        case System.Collections.Generic.IEnumerable<GrapeCity.Enterprise.Data.DataEngine.Record> records:
          // Delegated so that record sequences use the same compact records form.
          JsonObjectCodec.WriteObject(writer, records, options);
          break;
        case GrapeCity.Enterprise.Data.Expressions.Evaluation.IDynamicObject _:
          writer.WriteNullValue();
          break;
        case GrapeCity.ActiveReports.Rendering.GraphicalRenderers.DataVisualizerInfo _:
          writer.WriteStartObject();
          writer.WriteString("type", TypeCache.GetTypeName(value.GetType()));
          writer.WritePropertyName("value");
          JsonSerializer.Serialize(writer, value, typeof(GrapeCity.ActiveReports.Rendering.GraphicalRenderers.DataVisualizerInfo), options);
          writer.WriteEndObject();
          break;
        default:
          writer.WriteStartObject();
          writer.WriteString("type", value.GetType().AssemblyQualifiedName);
          writer.WritePropertyName("value");
          JsonSerializer.Serialize(writer, value, value.GetType(), options);
          writer.WriteEndObject();
          break;
      }
    }
  }


  /// <summary>
  /// Stores an ExpressionInfo as a JSON string using its string conversion, and rebuilds it with
  /// ExpressionInfo.FromString. CanConvert also accepts derived types.
  /// </summary>
  internal sealed class ExpressionInfoJsonConverter : JsonConverter<GrapeCity.Enterprise.Data.Expressions.ExpressionInfo> {
    public override bool CanConvert(Type typeToConvert) =>
      typeof(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo).IsAssignableFrom(typeToConvert);

    public override GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
      GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(reader.GetString());

    public override void Write(Utf8JsonWriter writer, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo value, JsonSerializerOptions options) {
      if (value == null)
        writer.WriteNullValue();
      else
        writer.WriteStringValue((string)value);
    }
  }
  /// <summary>
  /// Routes values declared as object through JsonObjectCodec. CanConvert matches only the exact
  /// object type, so properties of concrete types keep normal serialization.
  /// </summary>
  internal class ObjectJsonConverter : JsonConverter<object> {
    public override bool CanConvert(Type objectType) {
      return objectType == typeof(object);
    }

    public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
      JsonObjectCodec.ReadObject(ref reader, options);

    public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options) =>
      JsonObjectCodec.WriteObject(writer, value, options);
  }
}
