/*
 * Serializes any IEnumerable<T0> as a JSON array by first materializing it into T0[]. Reading
 * deserializes the array as T0[], and that array is the IEnumerable<T0> returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class EnumerableConverter<T0> : JsonConverter<IEnumerable<T0>>
    {
        public override IEnumerable<T0> Read(ref Utf8JsonReader reader, System.Type typeToConvert,
            JsonSerializerOptions options)
        {
            return JsonSerializer.Deserialize<T0[]>(ref reader, options);
        }

        public override void Write(Utf8JsonWriter writer, IEnumerable<T0> value, JsonSerializerOptions options)
        {
            // ToArray enumerates the source once; an empty sequence is written as [].
            var arr = value.ToArray();
            JsonSerializer.Serialize(writer, arr, arr.GetType(), options);
        }
    }
}
