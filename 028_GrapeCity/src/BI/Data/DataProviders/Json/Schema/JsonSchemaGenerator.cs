/*
 * Infers a schema from a sample JSON document and returns it serialized as JSON. The text is
 * parsed into a JsonDocument, then Generate walks it recursively to build JsonSchemaElement nodes
 * with empty paths. The tree is written with the custom converters. For example
 * {"id":1,"price":2.5,"tags":["a"]} gives an object whose id is integer, price is number and tags
 * is an array of string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.Core.DataProviders.Adapters;
using CamelCaseNamingStrategy=System.Text.Json.JsonNamingPolicy;

namespace GrapeCity.BI.Data.DataProviders.Json.Schema
{
	/// <summary>
	/// JSON schema generator.
	/// </summary>
	public static class JsonSchemaGenerator
	{
		public static string GenerateSchema(TextReader reader, Formatting formatting = Formatting.Indented)
		{
			return GenerateSchema(reader.ReadToEnd(), formatting);
		}

		public static string GenerateSchema(string json, Formatting formatting = Formatting.Indented)
		{
			JsonDocument doc = null;
			try
			{
				// Trailing commas are accepted; a parse failure is rethrown as the provider's
				// invalid-JSON exception.
				doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true });
			}
			catch (JsonException e)
			{
				throw JsonDataProviderException.InvalidJson(e);
			}
			// The root element is valid only while the document is alive, so serialization has to
			// finish inside this block.
			using (doc)
			{
				return GenerateSchema(doc.RootElement, formatting);
			}
		}

		internal static string GenerateSchema(JsonElement token, Formatting formatting = Formatting.Indented)
		{
			var typedElement = Generate(token);
			var options = new JsonSerializerOptions()
			{
				WriteIndented = formatting == Formatting.Indented,
				DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
				IgnoreReadOnlyProperties = false,
				PropertyNameCaseInsensitive = false,
				PropertyNamingPolicy = CamelCaseNamingStrategy.CamelCase
			};
			// System.Text.Json uses the first converter that handles a type, so this element-type
			// converter takes precedence over the string enum converter for that enum.
			options.Converters.Add(new JsonSchemaElementTypeConverter());
			options.Converters.Add(new JsonStringEnumConverter(CamelCaseNamingStrategy.CamelCase, true));
			options.Converters.Add(new JsonSchemaElementConverter());
			return JsonSerializer.Serialize(typedElement, options);
		}

		private static JsonSchemaElement Generate(JsonElement token)
		{
			switch (token.ValueKind)
			{
				case JsonValueKind.Object:
					return new JsonSchemaElement(string.Empty, GenerateObject(token));
				case JsonValueKind.Array:
					return new JsonSchemaElement(string.Empty, GenerateArray(token));
				case JsonValueKind.Number:
					// Values that fit Int32 or Int64 are Integer, other parsable doubles are
					// Number, and anything else falls back to Integer.
					if (token.TryGetInt32(out _) || token.TryGetInt64(out _))
					{
						return new JsonSchemaElement(string.Empty, JsonSchemaElementType.Integer);
					}
					if (token.TryGetDouble(out _))
					{
						return new JsonSchemaElement(string.Empty, JsonSchemaElementType.Number);
					}
					return new JsonSchemaElement(string.Empty, JsonSchemaElementType.Integer);
				case JsonValueKind.True:
				case JsonValueKind.False:
					return new JsonSchemaElement(string.Empty, JsonSchemaElementType.Boolean);
				case JsonValueKind.String:
					if (token.TryGetDateTime(out _))
					{
						return new JsonSchemaElement(string.Empty, JsonSchemaElementType.Datetime);
					}
					return new JsonSchemaElement(string.Empty, JsonSchemaElementType.String);
				// Null and any other remaining kind are typed as String.
				default:
					return new JsonSchemaElement(string.Empty, JsonSchemaElementType.String);
			}
		}
		static Dictionary<string, JsonSchemaElement> GenerateObject(JsonElement token)
		{
			Dictionary<string, JsonSchemaElement> result = new Dictionary<string, JsonSchemaElement>();
			foreach (var element in token.EnumerateObject())
			{
				var jsonSchemaElement = Generate(element.Value);
				result[element.Name] = jsonSchemaElement;
			}
			return result;
		}

		static JsonSchemaElement GenerateArray(JsonElement token)
		{
			var objs = token.EnumerateArray();
			// Only the first item decides the item schema; an empty array gets null Items.
			return objs.Select(Generate).FirstOrDefault();
		}
	}
}
