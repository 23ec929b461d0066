/*
 * Converts a DataTree scope to and from a JSON object with an Id number and optional Values and
 * Regions arrays. Reading accepts the properties in any order and builds the Scope from whatever
 * it found. Writing skips empty arrays, so an empty array that is read back reaches the
 * constructor as null.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using GrapeCity.Enterprise.Data.DataEngine;
    using GrapeCity.Enterprise.Data.DataEngine.Aggregates;

    internal class DataTreeScopeConverter<T> : JsonConverter<DataTree<T>.Scope>
    {
        public override DataTree<T>.Scope Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            T[]? values = null;
            DataTree<T>.DataRegion[]? dataRegions = null;
            // Stays 0 when the JSON has no Id.
            int id = 0;

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                    break;

                if (reader.TokenType != JsonTokenType.PropertyName)
                    continue;

                string propName = reader.GetString();
                // Moves from the property name onto its value, so the value can be read or
                // deserialized in place.
                reader.Read();

                switch (propName)
                {
                    case "Id":
                        id = reader.GetInt32();
                        break;

                    case "Values":
                        values = JsonSerializer.Deserialize<T[]>(ref reader, options);
                        break;

                    case "Regions":
                        dataRegions = JsonSerializer.Deserialize<DataTree<T>.DataRegion[]>(ref reader, options);
                        break;
                }
            }

            // Values and Regions are null here when their properties were absent.
            return new DataTree<T>.Scope(values, dataRegions, id);
        }

        public override void Write(Utf8JsonWriter writer, DataTree<T>.Scope value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();

            //scope id
            writer.WriteNumber("Id", value.Id);

            // Values and Regions are read for their Length, so both must be non-null when writing.
            if (value.Values.Length > 0)
            {
                writer.WritePropertyName("Values");
                // Plain values go element by element through DynamicValueSerializer.WriteObject,
                // while Aggregate values use ordinary serialization of the array's runtime type.
                if (typeof(T) != typeof(Aggregate))
                {
                    writer.WriteStartArray();
                    foreach (var val in value.Values)
                    {
                        DynamicValueSerializer.WriteObject(writer, val, options);
                    }
                    writer.WriteEndArray();
                }
                else
                {
                    JsonSerializer.Serialize(writer, value.Values, value.Values.GetType(), options);
                }
            }

            if (value.Regions.Length > 0)
            {
                writer.WritePropertyName("Regions");
                JsonSerializer.Serialize(writer, value.Regions, value.Regions.GetType(), options);
            }

            writer.WriteEndObject();
        }
    }
}
