/*
 * Read tries three paths in order: the raw UTF-8 bytes of a number token, invariant-culture
 * parsing of a string token, then reader.GetDouble for any other case. Write pairs with the string
 * path: it emits non-finite values through ToString with the invariant culture, and
 * Double.TryParse accepts those strings again.
 */
using System;
using System.Buffers;
using System.Buffers.Text;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Rendering.DataProcessing.JsonConverters
{
    /// <summary>
    /// JSON converter for the double type.
    /// Writes special values such as Infinity, NaN and -Infinity as strings
    /// and reads values given either as numbers or as strings.
    /// </summary>
    public class DoubleConverter : JsonConverter<double>
    {
        public override double Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Number)
            {
                ReadOnlySpan<byte> span;
                // A number split across buffer segments comes as a ValueSequence and is copied
                // into one array so the parser sees it whole.
                if (!reader.HasValueSequence)
                {
                    span = reader.ValueSpan;
                }
                else
                {
                    var sequence = reader.ValueSequence;

                    span = sequence.ToArray();
                }
                // If the parser does not consume every byte of a number token, this method does
                // not return a partial value. It falls through to GetDouble below instead.
                if (Utf8Parser.TryParse(span, out double number, out var bytesConsumed) && span.Length == bytesConsumed)
                {
                    return number;
                }
            }
            if (reader.TokenType == JsonTokenType.String)
            {
                var value = reader.GetString();
                // NumberStyles.Any also admits group separators, currency symbols and parentheses,
                // so "1,234.5" reads as 1234.5. The invariant "NaN", "Infinity" and "-Infinity"
                // strings written below parse back to their values.
                if (Double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var number))
                {
                    return number;
                }

                // Any string that cannot be parsed, including an empty one, ends reading with this
                // exception.
                throw new InvalidOperationException($"{value} is not a correct double value!") { Source = "System.Text.Json.Rethrowable" };
            }

            // Two cases reach this line: number tokens that failed the strict parse above, and
            // tokens that are neither number nor string. GetDouble throws
            // InvalidOperationException for non-number tokens.
            return reader.GetDouble();
        }

        public override void Write(Utf8JsonWriter writer, double value, JsonSerializerOptions options)
        {
            // Utf8JsonWriter.WriteNumberValue rejects non-finite doubles, so each of the three
            // special values is written as a string instead.
            if (Double.IsNaN(value))
            {
                writer.WriteStringValue(value.ToString(CultureInfo.InvariantCulture));
                return;
            }

            if (Double.IsNegativeInfinity(value))
            {
                writer.WriteStringValue(value.ToString(CultureInfo.InvariantCulture));
                return;
            }

            if (Double.IsPositiveInfinity(value))
            {
                writer.WriteStringValue(value.ToString(CultureInfo.InvariantCulture));
                return;
            }

            writer.WriteNumberValue(value);
        }
    }
}
