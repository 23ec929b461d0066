/*
 * Round-trips Variant values through JSON by way of a plain object. Write unwraps the value with
 * ToObject and passes it to DynamicValueSerializer. Read lets DynamicValueSerializer build an
 * object and wraps it again with Variant.FromObject. JsonOptionsFactory registers this converter.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using GrapeCity.Enterprise.Data.Expressions.Evaluation;

    internal class VariantConverter : JsonConverter<Variant>
    {
        /// <summary>
        /// Matches Variant exactly and nothing else.
        /// </summary>
        public override bool CanConvert(Type typeToConvert) => typeToConvert == typeof(Variant);

        public override Variant Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var obj = DynamicValueSerializer.ReadObject(ref reader, options);
            return Variant.FromObject(obj);
        }

        public override void Write(Utf8JsonWriter writer, Variant value, JsonSerializerOptions options)
        {
            // A null variant is written as JSON null directly, without passing through
            // DynamicValueSerializer.
            if (value.IsNull)
            {
                writer.WriteNullValue();
                return;
            }

            // A non-null variant follows the same path that DataTreeScopeConverter uses for plain
            // scope values.
            var obj = value.ToObject();
            DynamicValueSerializer.WriteObject(writer, obj, options);
        }
    }
}
