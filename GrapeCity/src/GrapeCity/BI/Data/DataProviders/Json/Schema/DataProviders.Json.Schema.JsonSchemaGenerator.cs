/*
 * Infers a schema tree from a sample JSON value and returns that schema as JSON text. The text is
 * parsed with trailing commas allowed, and parse errors are rethrown through the provider's
 * invalid-JSON exception. The root element is then walked recursively. Objects become
 * name-to-schema maps, arrays take the schema of their first item, and scalars map to a single
 * element type. Serialization writes camel-case names, omits null members and goes through the
 * custom element and type converters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.BI.Data.DataProviders.Json.Schema
{
	public static class JsonSchemaGenerator
	{
		public static string GenerateSchema(TextReader reader, Formatting formatting = Formatting.Indented)
		{
			// The whole reader is read into one string before parsing begins.
			return GenerateSchema(reader.ReadToEnd(), formatting);
		}

		public static string GenerateSchema(string json, Formatting formatting = Formatting.Indented)
		{
			JsonDocument document;
			try
			{
				document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true });
			}
			catch (JsonException ex)
			{
				throw JsonDataProviderException.InvalidJsonException(ex);
			}
			// RootElement is only valid while the document is alive, so the schema is built and
			// serialized before the using block disposes it.
			using (document)
			{
				return SerializeSchema(document.RootElement, formatting);
			}
		}

		internal static string SerializeSchema(JsonElement element, Formatting formatting = Formatting.Indented)
		{
			var schema = BuildInternalSchema(element);
			var settings = new JsonSerializerOptions()
			{
				WriteIndented = formatting == Formatting.Indented,
				IgnoreNullValues = true,
				IgnoreReadOnlyProperties = false,
				PropertyNameCaseInsensitive = false,
				PropertyNamingPolicy = JsonNamingPolicy.CamelCase
			};
			// Converters are tried in list order, and this type converter is registered ahead of
			// the generic enum converter, so it decides how JsonSchemaElementType values are
			// written.
			settings.Converters.Add(new GrapeCity.ActiveReports.Core.DataProviders.Internal.JsonSchemaElementTypeConverter());
			settings.Converters.Add(new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, true));
			settings.Converters.Add(new GrapeCity.ActiveReports.Core.DataProviders.Internal.JsonSchemaElementConverter());

			return JsonSerializer.Serialize(schema, settings);
		}

		/// <summary>
		/// Numbers that fit Int32 or Int64 become Integer, and other numbers that read as double
		/// become Number. For example, 42 gives Integer, while 1.5 fails both integer reads and
		/// gives Number. Strings readable as DateTime become Datetime, and null or any other kind
		/// falls back to String.
		/// </summary>
		private static JsonSchemaElement BuildInternalSchema(JsonElement element) =>
		  element.ValueKind switch
		  {
			  JsonValueKind.Object => new JsonSchemaElement(string.Empty, BuildPropertiesSchema(element)),
			  JsonValueKind.Array => new JsonSchemaElement(string.Empty, BuildArraySchema(element)),
			  JsonValueKind.String => element.TryGetDateTime(out _) ? new JsonSchemaElement(string.Empty, JsonSchemaElementType.Datetime) : new JsonSchemaElement(string.Empty, JsonSchemaElementType.String),
			  JsonValueKind.Number => ( element.TryGetInt32(out _) || element.TryGetInt64(out _) || !element.TryGetDouble(out _) ) ? new JsonSchemaElement(string.Empty, JsonSchemaElementType.Integer) : new JsonSchemaElement(string.Empty, JsonSchemaElementType.Number),
			  JsonValueKind.True => new JsonSchemaElement(string.Empty, JsonSchemaElementType.Boolean),
			  JsonValueKind.False => new JsonSchemaElement(string.Empty, JsonSchemaElementType.Boolean),
			  _ => new JsonSchemaElement(string.Empty, JsonSchemaElementType.String)
		  };

		private static Dictionary<string, JsonSchemaElement> BuildPropertiesSchema(JsonElement element)
		{
			var props = new Dictionary<string, JsonSchemaElement>();
			foreach (var prop in element.EnumerateObject())
			{
				var res = BuildInternalSchema(prop.Value);
				// A repeated property name overwrites the earlier entry, so the schema of the last
				// occurrence wins.
				props[prop.Name] = res;
			}

			return props;
		}

		private static JsonSchemaElement BuildArraySchema(JsonElement element)
		{
			// Select is lazy, so only the first element is inspected and later items with other
			// shapes are ignored. An empty array yields null.
			var items = element.EnumerateArray().Select(BuildInternalSchema).FirstOrDefault();
			return items;
		}
	}
}
