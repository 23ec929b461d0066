/*
 * Stores a DateTime as its tick count, written as a JSON number and read back from either a number
 * or an integer string.
 */
using System;
using System.Buffers;
using System.Buffers.Text;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Rendering.DataProcessing.JsonConverters
{
	/// <summary>
	/// JSON converter for <see cref="DateTime"/>
	/// </summary>
	[Obsolete("Will be made internal. Must not be used.")]
	public class DateTimeConverter : JsonConverter<DateTime>
	{
		public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			if (reader.TokenType == JsonTokenType.Number)
			{
				// A value split across buffer segments is first copied into one array.
				ReadOnlySpan<byte> span = reader.HasValueSequence ? reader.ValueSequence.ToArray() : reader.ValueSpan;
				// The whole token must parse as a long, so 1.5 or 1e3 falls through to the
				// exception, while 42 gives a DateTime of 42 ticks.
				if (Utf8Parser.TryParse(span, out long longVal, out int bytesConsumed) && (span.Length == bytesConsumed))
				{
					return new DateTime(longVal);
				}
			}

			if (reader.TokenType == JsonTokenType.String)
			{
				if (long.TryParse(reader.GetString(), out long longVal))
				{
					return new DateTime(longVal);
				}
			}
			throw new ArgumentException($"Wrong DateTime value. JsonTokenType: {reader.TokenType}," +
										$"Value: {string.Join("", reader.ValueSpan.ToArray().ToList().ConvertAll(Convert.ToChar).ToArray())}");
		}

		public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
		{
			// Kind is not written, so values read back have Kind Unspecified.
			writer.WriteNumberValue(value.Ticks);
		}
	}
}
