/*
 * Stores a DateTime in JSON as its tick count. Write emits value.Ticks as a JSON number. Read
 * accepts that number, or a string holding an integer, and throws ArgumentException for anything
 * else.
 */
using System;
using System.Buffers;
using System.Buffers.Text;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Rendering.DataProcessing.JsonConverters
{
    public class DateTimeConverter : JsonConverter<DateTime>
    {
        public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Number)
            {
                ReadOnlySpan<byte> span;
                // A number split across buffer segments arrives as a ValueSequence, so it is
                // copied into one array before parsing.
                if (!reader.HasValueSequence)
                {
                    span = reader.ValueSpan;
                }
                else
                {
                    var sequence = reader.ValueSequence;

                    span = sequence.ToArray();
                }
                // Requiring every byte to be consumed rejects fractions and exponents. For
                // example, "12.5" parses only "12" (2 of 4 bytes), so it falls through to the
                // error.
                if (Utf8Parser.TryParse(span, out long number, out var bytesConsumed) && span.Length == bytesConsumed)
                {
                    // A negative count, or one above DateTime.MaxValue.Ticks, makes this
                    // constructor throw ArgumentOutOfRangeException.
                    return new DateTime(number);
                }
            }
            if (reader.TokenType == JsonTokenType.String && long.TryParse(reader.GetString(), out var decimalNumber))
            {
                return new DateTime(decimalNumber);
            }
            // The message turns each raw byte of the current token into one char.
            throw new ArgumentException(
                $"Wrong DateTime value. JsonTokenType: {reader.TokenType}," +
                $"Value: {String.Join("", reader.ValueSpan.ToArray().ToList().ConvertAll(Convert.ToChar).ToArray())}");
        }

        public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
            => writer.WriteNumberValue(value.Ticks);
    }
}
