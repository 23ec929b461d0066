/*
 * Converts a data tree scope to and from a JSON object with Id, Values and Regions properties.
 * Write leaves out empty Values and Regions arrays. Read rebuilds the scope from whatever
 * properties are present and passes the same options down, so the registered converters handle
 * nested values and regions.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.Enterprise.Data.DataEngine;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class DataTreeScopeConverter<T0> : JsonConverter<DataTree<T0>.Scope>
	{
		public override DataTree<T0>.Scope Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			T0[] values = null;
			DataTree<T0>.DataRegion[] regions = null;
			int scopeId = 0;
			// The reader starts on the scope's StartObject, and reading stops at its EndObject. An
			// omitted property stays null, so a scope written with no values reads back with null
			// values.
			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndObject)
				{
					break;
				}
				if (reader.TokenType == JsonTokenType.PropertyName)
				{
					string propertyName = reader.GetString();
					reader.Read();

					switch (propertyName)
					{
						case nameof(DataTree<T0>.Scope.Id):
							scopeId = reader.GetInt32();
							break;
						case nameof(DataTree<T0>.Scope.Values):
							values = JsonSerializer.Deserialize<T0[]>(ref reader, options);
							break;
						case nameof(DataTree<T0>.Scope.Regions):
							regions = JsonSerializer.Deserialize<DataTree<T0>.DataRegion[]>(ref reader, options);
							break;
					}
				}
			}
			return new DataTree<T0>.Scope(values, regions, scopeId);
		}

		public override void Write(Utf8JsonWriter writer, DataTree<T0>.Scope value, JsonSerializerOptions options)
		{
			writer.WriteStartObject();
			writer.WriteNumber(nameof(value.Id), value.Id);
			if (value.Values.Length > 0)
			{
				writer.WritePropertyName(nameof(value.Values));
				// Aggregate values go through the serializer so that the registered aggregate
				// converter writes them; other element types are written one at a time with
				// JsonObjectCodec.
				if (typeof(T0) == typeof(GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate))
				{
					JsonSerializer.Serialize(writer, value.Values, value.Values.GetType(), options);

				}
				else
				{
					writer.WriteStartArray();
					foreach (T0 val in value.Values)
					{
						JsonObjectCodec.WriteObject(writer, val, options);
					}
					writer.WriteEndArray();
				}
			}

			if (value.Regions.Length > 0)
			{
				writer.WritePropertyName(nameof(value.Regions));
				JsonSerializer.Serialize(writer, value.Regions, value.Regions.GetType(), options);
			}
			writer.WriteEndObject();
		}
	}
}
