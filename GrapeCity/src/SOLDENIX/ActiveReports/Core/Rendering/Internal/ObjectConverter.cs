/*
 * Sends every value declared as plain object through DynamicValueSerializer in both directions.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class ObjectConverter : JsonConverter<object>
    {
        /// <summary>
        /// Only the exact object type matches, so members with a concrete declared type keep their
        /// own converters.
        /// </summary>
        public override bool CanConvert(Type type)
        {
            return type == typeof(object);
        }

        public override object Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            return DynamicValueSerializer.ReadObject(ref reader, options);
        }

        public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
        {
            DynamicValueSerializer.WriteObject(writer, value, options);
        }
    }
}
