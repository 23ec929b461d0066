/*
 * Reads and writes a JsonSchemaElement as a JSON object with the keys path, type, properties and
 * items. The nested enum, dictionary and child elements are passed back to the serializer with the
 * same options, so the registered converters handle them recursively. Write produces the same
 * lowercase keys that Read matches.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.BI.Data.DataProviders.Json.Schema;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
	internal class JsonSchemaElementConverter : JsonConverter<JsonSchemaElement>
	{
		public override JsonSchemaElement Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
		{
			// Keys absent from the input keep these defaults: an empty path, type Null and no
			// properties or items.
			var reqPath = string.Empty;
			var reqType = JsonSchemaElementType.Null;
			System.Collections.Generic.IDictionary<string, JsonSchemaElement> reqProps = null;
			JsonSchemaElement reqItems = null;
			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndObject)
				{
					break;
				}

				if (reader.TokenType == JsonTokenType.PropertyName)
				{
					var pname = reader.GetString();
					// Moves onto the value token so the following GetString or Deserialize call
					// starts at it.
					reader.Read();
					switch (pname)
					{
						case "path":
							reqPath = reader.GetString();
							break;
						case "type":
							reqType = JsonSerializer.Deserialize<JsonSchemaElementType>(ref reader, options);
							break;
						case "properties":
							reqProps = JsonSerializer.Deserialize<System.Collections.Generic.IDictionary<string, JsonSchemaElement>>(ref reader, options);
							break;
						case "items":
							reqItems = JsonSerializer.Deserialize<JsonSchemaElement>(ref reader, options);
							break;
					}
				}
			}

			return new JsonSchemaElement(reqPath, reqType, reqProps, reqItems);
		}

		public override void Write(Utf8JsonWriter writer, JsonSchemaElement value, JsonSerializerOptions options)
		{
			writer.WriteStartObject();
			// An empty path, null or empty properties and null items are left out, so an empty
			// properties map reads back as null.
			if (!string.IsNullOrEmpty(value.Path))
			{
				writer.WriteString(nameof(value.Path).ToLower(), value.Path);
			}
			writer.WritePropertyName(nameof(value.Type).ToLower());
			JsonSerializer.Serialize(writer, value.Type, value.Type.GetType(), options);
			if (value.Properties != null && value.Properties.Count > 0)
			{
				writer.WritePropertyName(nameof(value.Properties).ToLower());
				JsonSerializer.Serialize(writer, value.Properties, value.Properties.GetType(), options);
			}
			if (value.Items != null)
			{
				writer.WritePropertyName(nameof(value.Items).ToLower());
				JsonSerializer.Serialize(writer, value.Items, value.Items.GetType(), options);
			}
			writer.WriteEndObject();
		}
	}
}
