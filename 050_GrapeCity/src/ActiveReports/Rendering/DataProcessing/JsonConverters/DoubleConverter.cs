/*
 * Reads a double from a JSON number or a string. NaN and the infinities are written as strings,
 * since a JSON number cannot hold them.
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
	/// JSON converter for <see cref="double"/>
	/// </summary>
	[Obsolete("Will be made internal. Must not be used.")]
	public class DoubleConverter : JsonConverter<double>
	{
		public override double Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			if (reader.TokenType == JsonTokenType.String)
			{
				ReadOnlySpan<byte> span = reader.HasValueSequence ? reader.ValueSequence.ToArray() : reader.ValueSpan;
				// The fast path needs the whole token to parse. Otherwise the text is retried with
				// the invariant culture and NumberStyles.Any, which also accepts forms such as
				// "1,234.5" (giving 1234.5) and "NaN".
				if (Utf8Parser.TryParse(span, out double doubleVal, out int bytesConsumed) && (span.Length == bytesConsumed))
				{
					return doubleVal;
				}
				var x = reader.GetString();

				if (double.TryParse(x, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleVal))
					return doubleVal;

				var e = new InvalidOperationException($"{x} is not a correct double value!")
				{
					Source = "System.Text.Json.Rethrowable"
				};
				throw e;
			}

			// Any other token goes to GetDouble, which throws unless the token is a number.
			return reader.GetDouble();
		}

		public override void Write(Utf8JsonWriter writer, double value, JsonSerializerOptions options)
		{
			// Invariant ToString gives "NaN", "Infinity" or "-Infinity", and the string branch of
			// Read parses each of these back.
			if (double.IsNaN(value))
			{
				writer.WriteStringValue(value.ToString(CultureInfo.InvariantCulture));
			}
			else if (double.IsNegativeInfinity(value))
			{
				writer.WriteStringValue(value.ToString(CultureInfo.InvariantCulture));
			}
			else if (double.IsPositiveInfinity(value))
			{
				writer.WriteStringValue(value.ToString(CultureInfo.InvariantCulture));
			}
			else
			{
				writer.WriteNumberValue(value);
			}
		}
	}
}
