/*
 * Moves data between System.Text.Json and the JsonValue tree in both directions. Loading parses
 * the whole stream into a JsonDocument, converts its root into a JsonValue recursively, and passes
 * the result to a decoder. Saving first runs the encoder to build the complete tree, then walks it
 * with a Utf8JsonWriter. Both directions work through the JsonValue type alone, so decoders and
 * encoders never touch System.Text.Json.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class JsonHelper
    {
        public static async Task<T> LoadFromJsonAsync<T>(Stream stream, Projection2<T> decoder)
        {
            // The whole document is read before decoding starts, so a syntax error anywhere in it
            // throws before the decoder sees any data.
            JsonValue jsonValue = ToJsonValue((await JsonDocument.ParseAsync(stream)).RootElement);
            return decoder(jsonValue);
        }
        public static T LoadFromJson<T>(Stream stream, Projection2<T> decoder)
        {
            JsonValue jsonValue = ToJsonValue(JsonDocument.Parse(stream).RootElement);
            return decoder(jsonValue);
        }
        private static JsonValue ToJsonValue(JsonElement jsonElement)
        {
            switch (jsonElement.ValueKind)
            {
                case JsonValueKind.String:
                    return JsonValue.String(jsonElement.GetString());
                case JsonValueKind.Number:
                    // Every JSON number is read with GetDouble, so decoders always get doubles,
                    // whether the text was written as 3 or 3.0.
                    return JsonValue.Number(jsonElement.GetDouble());
                case JsonValueKind.Array:
                    return JsonValue.Array(jsonElement.EnumerateArray().Select(ToJsonValue));
                case JsonValueKind.True:
                    return JsonValue.Bool(true);
                case JsonValueKind.False:
                    return JsonValue.Bool(false);
                case JsonValueKind.Object:
                    // Properties are converted in document order.
                    return JsonValue.Object(jsonElement.EnumerateObject().Select(x => Tuple.Create(x.Name, ToJsonValue(x.Value))).ToArray());
                case JsonValueKind.Null:
                    return JsonValue.Null;
                default:
                    // Only the Undefined kind reaches this branch, and only for an element that
                    // holds no value.
                    throw new Exception("Unknown Json type: " + jsonElement.ValueKind.ToString());
            }
        }

        public static void SaveToJson<T>(Stream stream, Encoder<T> encoder ,T obj, JsonWriterOptions? options = null)
        {
            // Encoding runs before the writer is created, so an exception from the encoder leaves
            // the stream untouched.
            JsonValue jsonValue = encoder(obj);
            // A null options argument gives the default writer options. Disposing the writer
            // flushes the buffered output into the stream but leaves the stream open.
            using (var jsonUtf8Writer = new Utf8JsonWriter(stream, options ?? default(JsonWriterOptions)))
            {
                WriteToUtf8JsonWriter(jsonUtf8Writer, jsonValue);
            }
        }
        private static void WriteToUtf8JsonWriter(Utf8JsonWriter utf8JsonWriter, JsonValue jsonValue)
        {
            // The cases are tested in order, so the null check comes after the concrete types it
            // could otherwise shadow. A value that matches no case writes nothing.
            switch (jsonValue)
            {
                case JsonString jsonString:
                    utf8JsonWriter.WriteStringValue(jsonString.Value);
                    break;
                case JsonBool jsonBool:
                    utf8JsonWriter.WriteBooleanValue(jsonBool.Value);
                    break;
                case JsonNumber<double> jsonNumber:
                    utf8JsonWriter.WriteNumberValue(jsonNumber.Value);
                    break;
                case JsonNumber<float> jsonNumber:
                    utf8JsonWriter.WriteNumberValue(jsonNumber.Value);
                    break;
                case JsonNumber<int> jsonNumber:
                    utf8JsonWriter.WriteNumberValue(jsonNumber.Value);
                    break;
                case JsonNumber<byte> jsonNumber:
                    utf8JsonWriter.WriteNumberValue(jsonNumber.Value);
                    break;
                case JsonNumber<long> jsonNumber:
                    utf8JsonWriter.WriteNumberValue(jsonNumber.Value);
                    break;
                case JsonFloat jsonFloat:
                    utf8JsonWriter.WriteNumberValue(jsonFloat.Value);
                    break;
                case JsonObject jsonObject:
                    utf8JsonWriter.WriteStartObject();
                    // Properties holding JsonMissing are left out entirely, name included, so
                    // Nothing-style values do not appear as keys.
                    foreach (var prop in jsonObject.Props.Where(x => !(x.Value is JsonMissing)))
                    {
                        // The name has to be written before the value. The writer rejects a value
                        // inside an object that has no pending property name.
                        utf8JsonWriter.WritePropertyName((string) prop.Key);
                        try
                        {
                            WriteToUtf8JsonWriter(utf8JsonWriter, prop.Value);
                        }
                        catch (Exception e)
                        {
                            // Each level of nesting wraps the error again, so the chain of inner
                            // exceptions spells out the property path, for example outer 'Body',
                            // then 'Items', then the failing property.
                            throw new CodecException("Cannot write the '" + prop.Key + "' property.", e);
                        }
                    }
                    utf8JsonWriter.WriteEndObject();
                    break;
                case JsonValue nullValue when nullValue.Equals(JsonValue.Null):
                    utf8JsonWriter.WriteNullValue();
                    break;
                case JsonArray jsonArray:
                    utf8JsonWriter.WriteStartArray();
                    // JsonMissing items are skipped, so the written array can be shorter than the
                    // one in the tree.
                    foreach (var jsonValueItem in jsonArray.Value.Where(x => !(x is JsonMissing)))
                        WriteToUtf8JsonWriter(utf8JsonWriter, jsonValueItem);
                    utf8JsonWriter.WriteEndArray();
                    break;
            }
        }
    }
}
