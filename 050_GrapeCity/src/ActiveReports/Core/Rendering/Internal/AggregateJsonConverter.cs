/*
 * Converts `Aggregate` values to and from JSON. `Write` emits an object with an optional
 * `"aggFunc"` name and a `"state"` array. `Read` accepts that object shape, a JSON null, or a bare
 * value; a bare value becomes a one-item state with function `None`.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

internal sealed class AggregateJsonConverter : JsonConverter<Aggregate>
{
    public override bool CanConvert(Type typeToConvert)
    {
        return typeof(Aggregate).IsAssignableFrom(typeToConvert);
    }

    public override Aggregate Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // A null token yields an aggregate with function `None` and an empty state, not a null
        // reference.
        if (reader.TokenType == JsonTokenType.Null)
        {
            return Aggregate.Create(AggregateFunction.None, new Variant[0]);
        }

        if (reader.TokenType == JsonTokenType.StartObject)
        {
            return ReadAggregate(ref reader, options);
        }

        // Any other token is read as one `Variant`, so the number 5 becomes function `None` with
        // state [5].
        var value = JsonSerializer.Deserialize<Variant>(ref reader, options);
        return Aggregate.Create(AggregateFunction.None, new[] { value });
    }

    private Aggregate ReadAggregate(ref Utf8JsonReader reader, JsonSerializerOptions options)
    {
        // These defaults stand when a property is absent, so `{}` reads as function `None` with
        // empty state.
        var func = AggregateFunction.None;
        var state = Array.Empty<Variant>();

        while (reader.Read())
        {
            if (reader.TokenType == JsonTokenType.EndObject)
            {
                break;
            }

            if (reader.TokenType == JsonTokenType.PropertyName)
            {
                string property = reader.GetString();
                // Moves onto the property's value, so the `Deserialize` calls below start on the
                // value token and not on the name.
                reader.Read();
                switch (property)
                {
                    case "aggFunc":
                        func = JsonSerializer.Deserialize<AggregateFunction>(ref reader, options);
                        break;
                    case "state":
                        state = JsonSerializer.Deserialize<Variant[]>(ref reader, options);
                        break;
                    default:
                        break;
                }
            }
        }

        return Aggregate.Create(func, state);
    }

    public override void Write(Utf8JsonWriter writer, Aggregate value, JsonSerializerOptions options)
    {
        Variant[] state = value.State;
        AggregateFunction function = value.Function;

        writer.WriteStartObject();
        // `None` is left out here; `Read` falls back to `None` when `"aggFunc"` is missing, so the
        // value survives a round trip.
        if (function != AggregateFunction.None)
        {
            writer.WriteString("aggFunc", function.ToString());
        }

        writer.WritePropertyName("state");
        writer.WriteStartArray();
        foreach (Variant state_item in state)
        {
            // Each item is serialized by its runtime type rather than the declared `Variant` type.
            JsonSerializer.Serialize(writer, state_item, state_item.GetType(), options);
        }

        writer.WriteEndArray();

        writer.WriteEndObject();
    }
}
