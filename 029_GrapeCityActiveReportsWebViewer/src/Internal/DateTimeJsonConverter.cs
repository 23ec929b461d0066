/*
 * Reads a DateTime from a JSON number or a numeric string by treating the integer as a tick count.
 * Writes it back as a string with millisecond precision and no time zone.
 */
using System;
using System.Buffers;
using System.Buffers.Text;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal;

/// <summary>
/// Converts json value to DateTime
/// </summary>
class DateTimeJsonConverter : JsonConverter<DateTime>
{
    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.Number)
        {
            // A number split across buffer segments is copied into one array, so the parser sees
            // all of its bytes.
            var span = reader.HasValueSequence ? reader.ValueSequence.ToArray() : reader.ValueSpan;
            // The whole token must be consumed, so a value like 1.5 or 1e3 fails here and reaches
            // the exception below.
            if (Utf8Parser.TryParse(span, out long value, out int consumed) && span.Length == consumed)
            {
                return new DateTime(value);
            }
        }

        if (reader.TokenType == JsonTokenType.String && long.TryParse(reader.GetString(), out var intValue))
            return new DateTime(intValue);

        throw new ArgumentException($"Wrong DateTime value. JsonTokenType: {reader.TokenType}," +
                                    $"Value: {string.Join("", reader.ValueSpan.ToArray().ToList().ConvertAll(Convert.ToChar).ToArray())}");
    }

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString("yyyy-MM-ddTHH:mm:ss.fff"));
    }
}
