/*
 * Converts aggregate values to and from JSON objects of the form {"aggFunc": name, "state":
 * [variants]}. Write leaves out "aggFunc" when the function is First, and ReadAggregate starts
 * from First, so that default survives a round trip. Read also accepts a JSON null, which becomes
 * a Count aggregate with no state, and a bare value, which becomes a Count aggregate holding that
 * single variant.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

#nullable enable

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class AggregateJsonConverter : JsonConverter<Aggregate>
    {
        /// <summary>
        /// Matches Aggregate and any type derived from it, not only the exact type.
        /// </summary>
        public override bool CanConvert(Type typeToConvert)
        {
            return typeof(Aggregate).IsAssignableFrom(typeToConvert);
        }

        public override Aggregate Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Null)
                return Aggregate.Create(AggregateFunction.Count, new Variant[0]);
            
            if (reader.TokenType == JsonTokenType.StartObject)
                return ReadAggregate(ref reader, options);

            var variant = JsonSerializer.Deserialize<Variant>(ref reader, options);
            return Aggregate.Create(AggregateFunction.Count, new[] { variant });
        }

        private Aggregate ReadAggregate(ref Utf8JsonReader reader, JsonSerializerOptions options)
        {
            var agg = AggregateFunction.First;
            var state = Array.Empty<Variant>();

            // Reads until the object's closing brace; a missing "state" property leaves the empty
            // array, so the aggregate is created with no state.
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                {
                    break;
                }

                // Only property names are acted on here; value tokens are consumed by the
                // deserializer calls in the switch.
                if (reader.TokenType != JsonTokenType.PropertyName)
                {
                    continue;
                }

                var propertyName = reader.GetString()!;
                // Moves onto the property's value so the deserializer below starts on its first
                // token.
                reader.Read();

                switch (propertyName)
                {
                    case "aggFunc":
                    {
                        agg = JsonSerializer.Deserialize<AggregateFunction>(ref reader, options);
                    }
                        break;
                    case "state":
                        state = JsonSerializer.Deserialize<Variant[]>(ref reader, options)!;
                        break;
                    default:
                        continue;
                }
            }

            return Aggregate.Create(agg, state);
        }

        public override void Write(Utf8JsonWriter writer, Aggregate value, JsonSerializerOptions options)
        {
            var state = value.State;
            var agg = value.Function;
            
            writer.WriteStartObject();
            
            // First is omitted because it is the reader's default, e.g. a Sum aggregate writes
            // "aggFunc":"Sum" while a First aggregate writes only "state".
            if (agg != AggregateFunction.First)
                writer.WriteString("aggFunc", agg.ToString());
            
            writer.WritePropertyName("state");
            writer.WriteStartArray();
            
            foreach (var variant in state)
            {
                // Each variant is serialized by its runtime type, so the options' converters for
                // that concrete type apply.
                JsonSerializer.Serialize(writer, variant, variant.GetType(), options);
            }
             
            writer.WriteEndArray();
            
            writer.WriteEndObject();
        }
    }
}
