/*
 * Reads and writes any IEnumerable<T> as a plain JSON array by going through T[].
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.Json;
	using System.Text.Json.Serialization;
	class ReadOnlyListConverter<T0> : JsonConverter<IEnumerable<T0>> {
		public override IEnumerable<T0> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) {
			// The returned T[] itself implements IReadOnlyList<T>.
			return JsonSerializer.Deserialize<T0[]>(ref reader, options);
		}

		public override void Write(Utf8JsonWriter writer, IEnumerable<T0> value, JsonSerializerOptions options) {
			// An array is not a generic type, so the factory rejects it and this serialize call
			// does not come back here.
			var tempArr = value.ToArray();
			JsonSerializer.Serialize(writer, tempArr, tempArr.GetType(), options);
		}
	}
}
